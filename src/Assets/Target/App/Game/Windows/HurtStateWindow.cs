/*
 * Keeps three tiers of damage-indicator overlays and shows one tier at a time. OnInitialize fills
 * each tier from named child objects: three for tier 1 and four each for tiers 2 and 3. ShowLevel
 * is the entry point: it turns every tier off, turns the chosen tier on, tints that tier's images,
 * then calls Show(). getLevelItems maps a tier number to its list and is shared by the activate
 * and tint helpers, so a number outside 1–3 makes both of them do nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UT_Config;
using CyneTra;
using UT_Utility;

namespace Assets.Target.App.Game.Windows
{
    public class HurtStateWindow : Window
    {
        /// <summary>
        /// The tier lists are filled once in OnInitialize and read through getLevelItems.
        /// </summary>
        protected List<GameObject> mHurt_lv1 = new List<GameObject>();
        protected List<GameObject> mHurt_lv2 = new List<GameObject>();
        protected List<GameObject> mHurt_lv3 = new List<GameObject>();

        public HurtStateWindow()
        {
        }

        // 二级界面初始化
        protected override void OnInitialize()
        {
            base.OnInitialize();

            mHurt_lv1.Add(GetGameObject("Hurtstate_lv1_middle_up"));
            mHurt_lv1.Add(GetGameObject("Hurtstate_lv1_left"));
            mHurt_lv1.Add(GetGameObject("Hurtstate_lv1_right"));

            mHurt_lv2.Add(GetGameObject("Hurtstate_lv2_middle_up"));
            mHurt_lv2.Add(GetGameObject("Hurtstate_lv2_middle_down"));
            mHurt_lv2.Add(GetGameObject("Hurtstate_lv2_left"));
            mHurt_lv2.Add(GetGameObject("Hurtstate_lv2_right"));

            mHurt_lv3.Add(GetGameObject("Hurtstate_lv3_middle_up"));
            mHurt_lv3.Add(GetGameObject("Hurtstate_lv3_middle_down"));
            mHurt_lv3.Add(GetGameObject("Hurtstate_lv3_left"));
            mHurt_lv3.Add(GetGameObject("Hurtstate_lv3_right"));

            // All tiers start hidden, so nothing shows until ShowLevel picks one.
            setAllLevelDisable();
        }
        protected void setAllLevelDisable()
        {
            setLevelActive(1, false);
            setLevelActive(2, false);
            setLevelActive(3, false);
        }
        protected List<GameObject> getLevelItems(int level)
        {
            // Any level other than 1, 2 or 3 falls through to default and returns this fresh empty
            // list, so callers loop zero times. For 1–3 the field list itself is returned.
            List<GameObject> lstGameObject = new List<GameObject>();
            switch (level)
            {
                case 1:
                    {
                        lstGameObject = mHurt_lv1;
                    }
                    break;
                case 2:
                    {
                        lstGameObject = mHurt_lv2;
                    }
                    break;
                case 3:
                    {
                        lstGameObject = mHurt_lv3;
                    }
                    break;
                default:
                    break;
            }
            return lstGameObject;
        }
        protected void setLevelActive(int level, bool enable)
        {
            List<GameObject> lstGameObject = getLevelItems(level);
            foreach (GameObject item in lstGameObject)
            {
                item.SetActive(enable);
            }
        }
        public void ShowLevel(int level, Color color)
        {
            // Clearing every tier first means that switching from tier 3 to tier 1, for example,
            // leaves no tier-3 overlays visible.
            this.setAllLevelDisable();
            this.setLevelActive(level, true);
            this.changeLevelColor(level, color);
            Show();
        }
        protected void changeLevelColor(int level, Color color)
        {
            List<GameObject> lstGameObject = getLevelItems(level);
            foreach (GameObject go in lstGameObject)
            {
                // Each tier object is expected to carry an Image; Unity's GetComponent returns
                // null when it has none, and the colour assignment then throws.
                Image image = go.GetComponent<Image>();
                image.color = color;
            }
        }


        protected override void OnShow()
        {
            base.OnShow();
        }

        protected override void OnHide()
        {
            base.OnHide();
        }

        protected override void OnFinalize()
        {
            base.OnFinalize();
        }

    }
}
