/*
 * Entering the hurt state queues the hurt motion behind a 0.1 second delay and plays effect 2010
 * in the role's effect color when it can be created.
 */
using UnityEngine;
using CyneTra;

namespace UT_State
{
	public class THurtState : TState
	{
		internal override bool OnSwitch(params object[] args)
		{
			return base.OnSwitch(args);
		}

		internal override void OnEnter(params object[] args)
		{
			m_owner.PostAction(UT_Action.TDelay.Create(0.1f).SetBegin((TAction action, bool isPlay, object[] vargs) => action.Target.Play(MotionKey.hurt, isPlay)));
			Effect effect = Effect.Create(2010, m_owner);
			if (effect != null)
			{
				effect.SetColor(m_owner.GetEffectColor());
				effect.Play();
			}
			base.OnEnter(args);
		}
	}
}
