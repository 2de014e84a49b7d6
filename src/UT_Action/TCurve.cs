/*
 * Moves a target along a Hermite spline by distance travelled over the action's limit time. Create
 * smooths and builds the spline, caches its total length and clamps the start and end fractions.
 * OnBegin, OnUpdate and OnEnd each hand a fraction of that length to Refresh, which places the
 * target and turns it. Progress runs from m_from to m_to, so from 0.2 and to 0.8 covers the middle
 * 60% of the length.
 */
using UnityEngine;
using CyneTra;
using UT_Utility;

namespace UT_Action
{
    public class TCurve : TAction
    {
        Hermite m_hermite;
        float m_length;
        bool m_satellite;
        float m_from;
        float m_to;

        public TCurve()
        {
        }

        public static TCurve Create(float limitTime, Hermite hermite, bool close, bool satellite, float from, float to)
        {
            TCurve act = new TCurve();
            hermite.Smooth();
            hermite.Build(close);
            act.m_hermite = hermite;
            act.m_length = hermite.GetLegth(0, hermite.section);
            act.m_satellite = satellite;
            // Clamping keeps k * m_length within the length of the curve.
            act.m_from = Mathf.Clamp01(from);
            act.m_to = Mathf.Clamp01(to);
            act.OnCreate(limitTime);
            return act;
        }

        public override void OnBegin()
        {
            base.OnBegin();
            Refresh(m_from);
        }

        public override void OnUpdate(float deltaTime)
        {
            float k = progress;
            // Linear blend: with from 0.2, to 0.8 and progress 0.5, v is 0.5.
            float v = (1 - k) * m_from + k * m_to;
            Refresh(v);
        }

        public override void OnEnd()
        {
            base.OnEnd();
            Refresh(m_to);
        }


        public override TAction Reverse()
        {
            return null;
        }

        public override TAction Clone()
        {
            TAction act = Create(m_limitTime, m_hermite, m_hermite.isClose, m_satellite, m_from, m_to).SetBegin(m_beginCall, m_beginArgs).SetEnd(m_endCall, m_endArgs);
            act.Reset(m_runTime, m_isPause);
            act.CloneEvent(this);
            return act;
        }



        private void Refresh(float k)
        {
            // Turns a distance along the curve into a spline parameter, so equal steps of k cover
            // equal distances even where sections differ in length.
            float u = m_hermite.GetTargetU(0, k * m_length, 1e-05f, 1e-05f);
            Hermite.Item item = m_hermite.GetValue(u);
            m_Target.MoveTo(item.point);
            if (m_satellite)
            {
                Vector3 axis = item.tangent;
                // Raising the tangent's y by 1 and crossing it with the tangent gives a sideways
                // direction: tangent (1,0,0) gives axis (1,1,0) and forward (0,0,-1).
                axis.y++;
                m_Target.Forward(Vector3.Cross(axis, item.tangent));
            }
            else
            {
                m_Target.Forward(item.tangent);
            }
        }
    }
}
