// Stand-in for Unity's legacy animation (Animation, AnimationState, AnimationClip): nothing is posed; states advance with
// game time, worked out lazily from Time.time, and stop at their length unless they loop (Loop, PingPong, ClampForever).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public sealed class AnimationClip : Object
	{
		float m_length;
		public WrapMode wrapMode = WrapMode.Default;
		public float length { get { return m_length; } }

		// The clip lasts as long as its longest curve (nothing is animated by it here).
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			Keyframe[] keys = curve != null ? curve.keys : new Keyframe[0];
			if (keys.Length > 0) m_length = Math.Max(m_length, keys[keys.Length - 1].time);
		}
	}

	public sealed class AnimationState
	{
		internal Animation m_anim;
		bool m_enabled;
		float m_t0, m_anchor, m_speed = 1f;
		public AnimationClip clip;
		public string name;
		public float weight;
		public int layer;
		public WrapMode wrapMode = WrapMode.Default;

		internal AnimationState(Animation anim, AnimationClip clip, string name)
		{
			m_anim = anim; this.clip = clip; this.name = name;
			wrapMode = clip.wrapMode;
		}

		static float Now { get { return Time.time; } }
		bool Running { get { return m_enabled && m_anim.m_running; } }
		bool Loops { get { WrapMode w = Wrap; return w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever; } }
		WrapMode Wrap { get { return wrapMode != WrapMode.Default ? wrapMode : m_anim.wrapMode; } }
		internal void Freeze() { m_t0 = time; m_anchor = Now; }
		internal void Thaw() { m_anchor = Now; }

		// A Once state that ran past its end stops and rewinds, as Unity's does.
		void Update()
		{
			if (!Running || Loops) return;
			float t = m_t0 + (Now - m_anchor) * m_speed;
			if (m_speed >= 0 ? t >= length : t <= 0) { m_enabled = false; m_t0 = 0; weight = 0; }
		}

		public bool enabled {
			get { Update(); return m_enabled; }
			set { if (value != enabled) { m_t0 = time; m_anchor = Now; m_enabled = value; } }
		}
		public float time {
			get { Update(); return Running ? m_t0 + (Now - m_anchor) * m_speed : m_t0; }
			set { m_t0 = value; m_anchor = Now; }
		}
		public float normalizedTime {
			get { return length > 0 ? time / length : 0f; }
			set { time = value * length; }
		}
		public float speed {
			get { return m_speed; }
			set { float t = time; m_speed = value; m_t0 = t; m_anchor = Now; }
		}
		public float length { get { return clip != null ? clip.length : 0f; } }
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> m_states = new List<AnimationState>();
		internal bool m_running;
		public bool playAutomatically = true;
		public WrapMode wrapMode = WrapMode.Default;

		AnimationState GetState(string name) { return m_states.Find(s => s.name == name); }
		public AnimationState this[string name] { get { return GetState(name); } }
		public IEnumerator GetEnumerator() { return m_states.GetEnumerator(); }

		public bool isPlaying { get { return m_states.Exists(s => s.enabled); } }
		public bool IsPlaying(string name) { AnimationState s = GetState(name); return s != null && s.enabled; }

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) throw new NullReferenceException("AddClip: clip is null");
			m_states.RemoveAll(s => s.name == newName);
			m_states.Add(new AnimationState(this, clip, newName));
		}

		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState state = GetState(animation);
			if (state == null) {
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!\nPlease attach an animation clip with the name '" + animation + "' or call this function only for existing animations.");
				return false;
			}
			foreach (AnimationState s in m_states)
				if (s != state && (mode == PlayMode.StopAll || s.layer == state.layer)) { s.enabled = false; s.time = 0; s.weight = 0; }
			state.enabled = true;
			state.weight = 1f;
			return true;
		}
		// Fades are instant here: the other states stop, the faded-in one plays.
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		public void Stop() { foreach (AnimationState s in m_states) StopState(s); }
		public void Stop(string name) { AnimationState s = GetState(name); if (s != null) StopState(s); }
		static void StopState(AnimationState s) { s.enabled = false; s.time = 0; s.weight = 0; }

		internal override void EngineEnable()
		{
			if (m_running) return;
			foreach (AnimationState s in m_states) s.Thaw();
			m_running = true;
		}
		internal override void EngineDisable()
		{
			if (!m_running) return;
			foreach (AnimationState s in m_states) s.Freeze();
			m_running = false;
		}
		internal override void EngineCopied(Component source) { m_running = false; }
	}
}
