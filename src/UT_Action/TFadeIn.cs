using UnityEngine;
using CyneTra;

namespace UT_Action
{
    /// <summary>
    /// No per-frame effect; Reverse and Clone return null, so it cannot be copied.
    /// </summary>
    public class TFadeIn : TAction
    {
        public TFadeIn()
        {
        }

        public override void OnUpdate(float deltaTime)
        {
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
