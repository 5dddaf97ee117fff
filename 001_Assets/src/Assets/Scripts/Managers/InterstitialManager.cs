/*
 * Tracks which interstitial locations have a cached ad ready and holds the callbacks to run after
 * one is shown. ShowInterstitial uses up the cached default location and holds the caller's
 * callback. FinishedInterstitial or FailedToLoadInterstitial later runs and removes that callback
 * and asks for a new cache, while DidCacheInterstitial marks a location as ready. When an ad
 * cannot be shown, the callback runs at once instead. The static showInterstitials switch makes
 * CanShowInterstitial return false.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class InterstitialManager : Saveable
{
	public static InterstitialManager instance
	{
		get { return Singleton<InterstitialManager>.instance; }
	}

	public  bool cacheInterstitialOnStartup = true;

	private const string defaultLocation = "Default";

    private bool isInitialized;
	/// <summary>
	/// Locations with an ad ready. DidCacheInterstitial adds each location at most once, and
	/// ShowInterstitial removes it.
	/// </summary>
	private List<string> cachedInterstitialLocations = new List<string>();
	/// <summary>
	/// Holds at most one callback per location; a new show for the same location replaces the held
	/// callback.
	/// </summary>
	private Dictionary<string, Action> cachedInterstitialCallbacks = new Dictionary<string, Action>();

    public static bool showInterstitials = true;

    public override void Init()
    {
        if(!showInterstitials)
        {
            return;
        }
    }

    public bool CanShowInterstitial()
    {
        return CanShowInterstitial(defaultLocation);
    }

    /// <summary>
    /// A null location means the default one.
    /// </summary>
    public bool CanShowInterstitial(string location)
    {
        if(!showInterstitials)
        {
            return false;
        }

        if(location == null)
        {
            location = defaultLocation;
        }

        return cachedInterstitialLocations.Contains(location);
    }

    public void ShowInterstitial()
    {
        ShowInterstitial(defaultLocation, null);
    }

    public void ShowInterstitial(Action callback)
    {
        ShowInterstitial(defaultLocation, callback);
    }

    public void ShowInterstitial(string location, Action callback)
    {
        if(location == null)
        {
            location = defaultLocation;
        }

        if(GreenThrottle.ControllersConnected() > 0)
        {
            if(callback != null)
            {
                callback();
            }
            //never show interstitials with a controller plugged in
            return;
        }

        // Any location passed in is replaced by the default one from here on, so only the default
        // location is checked and used.
        location = defaultLocation;

        if(cachedInterstitialLocations.Contains(location))
        {
            cachedInterstitialLocations.Remove(location);
            if(callback != null)
            {
                // Held until FinishedInterstitial or FailedToLoadInterstitial runs for this
                // location; with a null callback, nothing is held.
                cachedInterstitialCallbacks[location] = callback;
            }
        }
        else
        {
            GeneratedPlugin.DebugLogWarning("failed to find cached interstitial");

            if(callback != null)
            {
                callback();
            }
        }
    }

	private void ToggleShowInterstitialEvents(bool on)
	{
	}
	
	private void FinishedInterstitial(string location)
	{
		ToggleShowInterstitialEvents(false);

		// only default location supported for now
		location = defaultLocation;

		// Runs the held callback and removes it, so it fires once; a new cache is then requested.
		if (cachedInterstitialCallbacks.ContainsKey(location)) {
			if (cachedInterstitialCallbacks[location] != null) {
				cachedInterstitialCallbacks[location].Invoke();
			}
			cachedInterstitialCallbacks.Remove(location);
		}

		CacheInterstitial(location);
	}
	
	/// <summary>
	/// Unlike FinishedInterstitial, this keeps the location it is given, so it finds a held
	/// callback only when that location is the default one.
	/// </summary>
	private void FailedToLoadInterstitial(string location)
	{
		ToggleShowInterstitialEvents(false);

		if (cachedInterstitialCallbacks.ContainsKey(location)) {
			if (cachedInterstitialCallbacks[location] != null) {
				cachedInterstitialCallbacks[location].Invoke();
			}
			cachedInterstitialCallbacks.Remove(location);
		}

		CacheInterstitial(location);
	}

	public void CacheInterstitial(string location)
	{
        if(!showInterstitials)
        {
            return;
        }
	}

	/// <summary>
	/// Adding a location that is already ready has no effect.
	/// </summary>
	private void DidCacheInterstitial(string location)
	{
		if (cachedInterstitialLocations.Contains(location) == false) {
			cachedInterstitialLocations.Add(location);
		}
	}
}
