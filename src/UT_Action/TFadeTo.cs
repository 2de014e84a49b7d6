using UnityEngine;
using CyneTra;

namespace UT_Action
{
    /// <summary>
    /// Fades the alpha of the target's material from its value at begin to m_to over the limit
    /// time. Reverse and Clone return null, so it cannot be copied.
    /// </summary>
    public class TFadeTo : TAction
    {
        protected float m_from;
        protected float m_to;

        public TFadeTo()
        {
        }

        public static TFadeTo Create(float limitTime, float alpha)
        {
            TFadeTo action = new TFadeTo();
            action.m_to = alpha;
            action.OnCreate(limitTime);
            return action;
        }

        public override void OnBegin()
        {
            base.OnBegin();
            m_from = m_Target.material.color.a;
        }

        public override void OnUpdate(float deltaTime)
        {
            Fade(Mathf.Lerp(m_from, m_to, progress));
            base.OnUpdate(deltaTime);
        }

        public override void OnEnd()
        {
            base.OnEnd();
            Fade(m_to);
        }

        protected void Fade(float alpha)
        {
            Material material = m_Target.material;
            Color color = material.color;
            color.a = alpha;
            material.color = color;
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
