using System;
using UnityEngine;

// The start: plays the Unity host's part (see README.md).
public static class Program
{
	public static void Main(string[] args)
	{
		Host.Frames(10);
		Console.WriteLine("frames run: " + Time.frameCount);
	}
}
