// Stand-in for Unity's coroutines and yield instructions (WaitForSeconds, Coroutine, AsyncOperation).
using System;
using System.Collections;

namespace UnityEngine {
	/// <summary>Something a coroutine can yield that finishes on its own (WWW, AsyncOperation): resumed when HostDone.</summary>
	internal interface IHostWait { bool HostDone { get; } }

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction, IHostWait {
		internal bool m_done;
		public bool isDone { get { return m_done; } }
		public float progress { get { return m_done ? 1f : 0f; } }
		bool IHostWait.HostDone { get { return m_done; } }
	}

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour m_owner;
		internal IEnumerator m_root;
		internal string m_method;
		internal bool m_done;
		int m_resumeFrame;
		float m_resumeTime;
		object m_wait;

		Coroutine() { }

		internal static Coroutine Start(MonoBehaviour mb, IEnumerator routine, string method) {
			if (routine == null) return null;
			if (!mb.m_go.activeInHierarchy || mb.m_destroyed) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { m_owner = mb, m_root = routine, m_method = method };
			mb.m_coroutines.Add(c);
			Host.coroutines.Add(c);
			c.Step();
			return c;
		}

		/// <summary>True when what it yielded is over (checked once a frame, after Update).</summary>
		internal bool Ready() {
			if (Time.frameCount < m_resumeFrame) return false;
			if (m_wait is WaitForSeconds) return Time.time >= m_resumeTime;
			if (m_wait is Coroutine c) return c.m_done;
			if (m_wait is IHostWait w) return w.HostDone;
			return true;
		}

		internal void Step() {
			bool more;
			try {
				more = m_root.MoveNext();
			} catch (Exception e) {
				Debug.LogException(e, m_owner);
				more = false;
			}
			if (m_done) return;
			if (!more) { Finish(); return; }
			m_wait = m_root.Current;
			m_resumeFrame = Time.frameCount + 1;
			if (m_wait is WaitForSeconds ws) m_resumeTime = Time.time + ws.m_seconds;
		}

		internal void Stop() {
			m_done = true;
			m_owner.m_coroutines.Remove(this);
			Host.coroutines.Remove(this);
		}

		void Finish() {
			Stop();
			// a coroutine waiting on this one goes on at once, as in Unity
			foreach (Coroutine w in Host.coroutines.ToArray())
				if (!w.m_done && w.m_wait == this) { w.m_wait = null; w.Step(); }
		}
	}
}
