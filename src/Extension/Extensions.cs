/*
 * Helpers that look up a child transform by path and run an action on it or on its component of
 * type T. A missing child or component is logged as an error and the action is skipped.
 */
using UnityEngine;
using System;

namespace Extension 
{
	public static class Extensions
	{
		public static void FindAndSet<T>(this Transform tr, string path, Action<T> action) where T : Component
		{
			Transform child = tr.Find(path);

			if(child != null)
			{
				T comp = (T)child.GetComponent(typeof(T));

				if(comp != null)
					action(comp);
				else
					Debug.LogErrorFormat("component '{0}' not found", typeof(T).Name);
			}
			else
			{
				Debug.LogErrorFormat("child transform not found in path: '{0}'", path);
			}
		}

		public static void FindAndGet(this Transform tr, string path, Action<Transform> action)
		{
			Transform child = tr.Find(path);
			
			if(child != null)
			{
				action(child);
			}
			else
			{
				Debug.LogErrorFormat("child transform not found in path: '{0}'", path);
			}
		}
	}
}
