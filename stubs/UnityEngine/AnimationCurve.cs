// Stand-in for Unity's AnimationCurve, Keyframe and WrapMode: Hermite curves through keys with in/out tangents.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	public class AnimationCurve
	{
		List<Keyframe> m_Keys = new List<Keyframe>();
		public WrapMode preWrapMode = WrapMode.ClampForever, postWrapMode = WrapMode.ClampForever;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public Keyframe[] keys {
			get { return m_Keys.ToArray(); }
			set { m_Keys = new List<Keyframe>(value ?? new Keyframe[0]); m_Keys.Sort((a, b) => a.time.CompareTo(b.time)); }
		}
		public float Evaluate(float time)
		{
			int n = m_Keys.Count;
			if (n == 0) return 0f;
			Keyframe first = m_Keys[0], last = m_Keys[n - 1];
			if (n == 1) return first.value;
			float start = first.time, span = last.time - start;
			if (time < start || time > last.time) {
				WrapMode mode = time < start ? preWrapMode : postWrapMode;
				if (mode == WrapMode.Loop && span > 0) time = start + Mathf.Repeat(time - start, span);
				else if (mode == WrapMode.PingPong && span > 0) time = start + Mathf.PingPong(time - start, span);
				else return time < start ? first.value : last.value;
			}
			int i = 1;
			while (i < n - 1 && m_Keys[i].time < time) i++;
			Keyframe k0 = m_Keys[i - 1], k1 = m_Keys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
			float m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
			return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * m0 + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * m1;
		}
	}
}
