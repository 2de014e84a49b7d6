/*
 * Debug window showing battle-room network state from BattleRoomAgent: connection, user count and,
 * during a battle, ping and per-message send/receive statistics. It also toggles static scene
 * items, windows and the minimap camera through SceneHelper. Nothing past the close button is
 * drawn unless both InGameSyncModule and BattleControllerModule are found.
 */
using UnityEngine;
using System.Collections.Generic;
using CyneTra;
using UT_UI;
using UT_Modules;
using com.chameleon.network;
using Assets.Target.App.Game.Modules;
using Assets.Target.App.Game.Utils;

namespace UT_Tool
{
    public class RoomStateWindow : UIWindow
    {
        /// <summary>
        /// Grid selection kept between frames: 0 for the send table, 1 for receive.
        /// </summary>
        protected int mSendRecieveToggleIndex = 0;

        /// <summary>
        /// Toggle states kept between frames; all start true and are pushed to SceneHelper on every
        /// in-battle frame.
        /// </summary>
        protected bool mShowStaticSceneItems = true;

		protected bool mShowWindow = true;

        protected bool mShowMiniMap = true;

        public RoomStateWindow()
        {

        }

        protected override void OnRender(int nID)
        {
            if (GUILayout.Button("关闭"))
            {
                Hide();
            }

            InGameSyncModule inGameSyncModule = Module.FindModule<InGameSyncModule>();

            BattleControllerModule battleControllerModule = Module.FindModule<BattleControllerModule>();

            if (inGameSyncModule != null && battleControllerModule != null)
            {
                GUILayout.Label(string.Format("房间状态:{0}", Singleton<BattleRoomAgent>.singleton.IsConnected ? "已连接" : "未连接"));
				GUILayout.Label(string.Format("用户个数:{0}", Singleton<BattleRoomAgent>.singleton.UserCount));

				if (battleControllerModule.IsInBattle) {
	                // Each setter is called every frame with the current toggle value, not only
	                // when it changes, so any other change to these settings is overridden while
	                // this window renders in battle.
	                mShowStaticSceneItems = GUILayout.Toggle(mShowStaticSceneItems, "显示场景静态元素");
	                Assets.Target.App.Game.Utils.SceneHelper.SetSceneStaticItemsEnable(mShowStaticSceneItems);
					mShowWindow = GUILayout.Toggle (mShowWindow, "显示所有窗口");
					Assets.Target.App.Game.Utils.SceneHelper.SetWindowEnable (mShowWindow);
	                mShowMiniMap = GUILayout.Toggle(mShowMiniMap, "显示小地图");
	                Assets.Target.App.Game.Utils.SceneHelper.SetMiniMapCameraEnable(mShowMiniMap);
					// Ping count, then average and min/max delay in milliseconds from the delay
					// counter.
					GUILayout.Label(string.Format("乒乓次数：{0}", Singleton<BattleRoomAgent>.singleton.Statistic.DelayStatistic.Count));
					GUILayout.Label(string.Format("平均延迟：{0}ms",Singleton<BattleRoomAgent>.singleton.Statistic.DelayStatistic.Avg));
					GUILayout.Label(string.Format("延迟范围：[{0},{1}]ms",
						Singleton<BattleRoomAgent>.singleton.Statistic.DelayStatistic.Min,
						Singleton<BattleRoomAgent>.singleton.Statistic.DelayStatistic.Max));
					// Send and receive averages are labelled as commands per second.
					GUILayout.Label(string.Format("发送指令数:{0}/s", Singleton<BattleRoomAgent>.singleton.Statistic.SendStatistic.Avg));
					GUILayout.Label(string.Format("接收指令数:{0}/s", Singleton<BattleRoomAgent>.singleton.Statistic.RecieveStatistic.Avg));
					if(GUILayout.Button("清空指令统计")){
						Singleton<BattleRoomAgent>.singleton.Statistic.ResetMessageDetail();
					}
					mSendRecieveToggleIndex = GUILayout.SelectionGrid(mSendRecieveToggleIndex, new string[]{ "发送", "接收" }, 2);

	                // Defaults to the send table and swaps to the receive table for any non-zero
	                // grid index; each row shows a message key and its count.
	                Dictionary<string, FloatCounter> sendOrRecieveMessageCounterList = Singleton<BattleRoomAgent>.singleton.Statistic.SendMessageDetails;
	                if (mSendRecieveToggleIndex != 0)
	                {
	                    sendOrRecieveMessageCounterList = Singleton<BattleRoomAgent>.singleton.Statistic.RecieveMessageDetails;
	                }

	                GUILayout.BeginVertical();
	                {
	                    foreach (var kv in sendOrRecieveMessageCounterList)
	                    {
	                        GUILayout.BeginHorizontal();
	                        GUILayout.Label(kv.Key);
	                        GUILayout.Label(string.Format("{0}", kv.Value.Count.ToString()));
	                        GUILayout.EndHorizontal();
	                    }
	                }
	                GUILayout.EndVertical();

	            }
            }
        }
    }
}
