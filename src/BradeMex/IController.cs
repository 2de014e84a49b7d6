/*
 * Declares the callbacks a controller gets from a Joystick: enter and exit with optional
 * arguments, begin, control and end with two axis values, per-frame update, camera handling,
 * authorization, open, close, refresh and a forward vector.
 */
using UnityEngine;

namespace BradeMex
{
    public interface IController
    {
        void OnEnter(Joystick joystick, params object[] args);
        void OnExit(Joystick joystick);
        void OnBegin(Joystick joystick, float fX, float fY);
        void OnControl(Joystick joystick, float fX, float fY);
        void OnEnd(Joystick joystick, float fX, float fY);
        void OnUpdate(Joystick joystick, float deltaTime);
        void OnCamera(Joystick joystick);
        bool OnAuthorize();
        void OnOpen();
        void OnClose();
        void OnRefresh();

        Vector2 forward { get; }
    }
}
