using UnityEngine;
using CyneTra;

namespace UT_Action
{
    /// <summary>
    /// Fades the target's material from opaque to transparent over the limit time. Reverse and Clone
    /// return null, so it cannot be copied.
    /// </summary>
    public class TFadeOut : TFadeTo
    {
        public TFadeOut()
        {
        }

        public static TFadeOut Create(float limitTime)
        {
            TFadeOut action = new TFadeOut();
            action.m_to = 0f;
            action.OnCreate(limitTime);
            return action;
        }

        public override void OnBegin()
        {
            base.OnBegin();
            m_from = 1f;
        }

        public override TAction Reverse()
        {
            return null;
        }

        public override TAction Clone()
        {
            return null;
        }
    }
}
