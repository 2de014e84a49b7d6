/*
 * Debug IMGUI window that, on each render, lists every InkCanvas tracked by PaintController with
 * its summed paint and batch counts. Its buttons reset those counters, wipe the paint of every
 * InkCanvas in the scene, ask to leave the battle, or hide the window. The counters live in
 * PaintController's shared dictionary, so resetting them here affects anything else that reads it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UT_UI;
using Es.InkPainter;
using CyneTra;
using Assets.Target.App.Game.Modules;

public class PaintWindow : UIWindow
{
    public const int ID = 10;

    public PaintWindow()
    {
     
    }

    protected override void OnRender(int nID)
    {
        Dictionary<InkCanvas, PaintController.PaintCounter> paintStatistic = PaintController.Singleton.PaintStatistic;

        GUILayout.BeginHorizontal();
        GUILayout.Label("InkCanvas");
        // Header row matching the per-canvas rows below: canvas name, then paint total / batch
        // total.
        GUILayout.Label(string.Format(":{0}/{1}", "喷涂", "合批"));
        GUILayout.EndHorizontal();
        foreach (var kv in paintStatistic)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(kv.Key.name);
            GUILayout.Label(string.Format(":{0}/{1}",kv.Value.Paint.Sum, kv.Value.Batch.Sum));
            GUILayout.EndHorizontal();
        }

        if(GUILayout.Button("清空日志"))
        {
            var paintStatisticTemp = PaintController.Singleton.PaintStatistic;
            foreach (var kv in paintStatisticTemp)
            {
                kv.Value.Paint.Reset();
                kv.Value.Batch.Reset();
            }
        }

        if(GUILayout.Button("清理画布"))
        {
            // Searches the loaded scene for every InkCanvas object, not only those listed in
            // PaintStatistic.
            InkCanvas[] canvasList = UnityEngine.Object.FindObjectsOfType<InkCanvas>();
            foreach(var item  in canvasList)
            {
                item.ResetPaint();
            }
        }

        if (GUILayout.Button("退出绘制场景"))
        {
            AlertModule alertModule = Module.FindModule<AlertModule>();
            if (alertModule != null)
            {
                // The button text is set before ShowAlert; only the positive button ends the
                // battle, and any other choice does nothing in this callback.
                alertModule.SetButtonText(AlertModule.AlertButton.Positive, "Quit Now");
                Action<AlertModule.AlertButton> mDialogCallback = delegate (AlertModule.AlertButton button)
                {
                    if (button == AlertModule.AlertButton.Positive)
                    {
                        Module.FindModule<BattleControllerModule>().QuitBattle(true);
                    }
                };

                alertModule.ShowAlert("Network Disconnected. The battle has ended.", mDialogCallback);
            }
        }

        if (GUILayout.Button("<color=white>关闭</color>"))
        {
            Hide();
        }
    }
   
}
