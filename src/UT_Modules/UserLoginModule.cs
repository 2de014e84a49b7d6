/*
 * Binds UserLoginWindow to a module that adds no behaviour of its own.
 */
using CyneTra;
using UT_Utility;
using UT_Windows;
using Assets.Target.App.Game.Modules;
using Assets.Target.App.Game.Network.Http;

namespace UT_Modules
{
    [Window(typeof(UserLoginWindow))]
    public class UserLoginModule : Module
    {
    
    }
}
