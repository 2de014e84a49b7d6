using UnityEngine;
using CyneTra;

namespace UT_Action
{
    /// <summary>
    /// Fades the target's material from transparent to opaque over the limit time. Reverse and Clone
    /// return null, so it cannot be copied.
    /// </summary>
    public class TFadeIn : TFadeTo
    {
        public TFadeIn()
        {
        }

        public static TFadeIn Create(float limitTime)
        {
            TFadeIn action = new TFadeIn();
            action.m_to = 1f;
            action.OnCreate(limitTime);
            return action;
        }

        public override void OnBegin()
        {
            base.OnBegin();
            m_from = 0f;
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
