/*
 * Plain holder of first-person camera values (pitch, turn speeds, XYZ offsets, and yaw and pitch
 * limits), with no methods.
 */
using UT_Utility;
using UnityEngine;

namespace BradeMex
{
    public class FirstPersonData
    {
        public float m_CameraPitchDegree        = 0.0f;

        public float m_YawSpeed;
        public float m_PitchSpeed;

        public float m_XOffset                  = 0.0f;
        public float m_YOffset;
        public float m_ZOffset;

        public float m_MinYaw                   = 0.0f;
        public float m_MaxYaw                   = 0.0f;

        public float m_MinPitch;
        public float m_MaxPitch;
    }
}
