/*
 * Moves an agent from one scene to another. When it begins, it hides the target, destroys the
 * source scene and loads the destination asynchronously. When loading completes, it stops itself,
 * shows the target again and moves it to (x, z).
 */
using System;
using UnityEngine;
using CyneTra;

namespace UT_Action
{
	public class TSwitch : TAction
	{
		private int m_sceneFrom;
		private int m_sceneTo;
		private float m_X;
		private float m_Z;

		public int mapFrom { get { return m_sceneFrom; } }

		public static TSwitch Create(int sceneFrom, int sceneTo, float x, float z)
		{
			TSwitch action = new TSwitch();
			action.m_sceneFrom = sceneFrom;
			action.m_sceneTo   = sceneTo;
			action.m_X         = x;
			action.m_Z         = z;
			action.OnCreate(-1f);
			return action;
		}

		public override void RunWithTarget(Agent target)
		{
			// Only stores the target; OnBegin uses it, so this must be called before the action
			// begins.
			this.m_Target = target;
		}

		public override void OnBegin()
		{
			base.OnBegin();
			this.m_Target.Hide();
			Scene.Destroy(m_sceneFrom);
			Scene.CreateAsync(m_sceneTo, OnLoadedScene);
		}

		public override TAction Clone()
		{
			// The clone gets the same scenes, position, begin and end callbacks, run time, pause
			// state and events.
			TAction action = TSwitch.Create(m_sceneFrom, m_sceneTo, m_X, m_Z).SetBegin(m_beginCall, m_beginArgs).SetEnd(m_endCall, m_endArgs);
			action.Reset(m_runTime, m_isPause);
			action.CloneEvent(this);
			return action;
		}

		private void OnLoadedScene(Scene scene, System.Object[] args)
		{
			this.Stop();
			this.m_Target.Show();
			this.m_Target.MoveTo(m_X, m_Z);
		}
	}
}
