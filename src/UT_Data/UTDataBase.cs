/*
 * Config data records, each bound by an attribute to a named config set. DColor and DMatchColor
 * also name a database table type through ToTable. DMatchColor adds lookup by its color field and
 * turns its channel strings into Colors.
 */
using UnityEngine;

namespace UT_Data
{
    [UT_Config.Data("ambient")]
    public class DAmbient : UT_Config.Data
    {
        [UT_Config.Field()]
        public int battle_field_out;
        [UT_Config.Field()]
        public int battle_field_in;
        [UT_Config.Field()]
        public int winner;
        [UT_Config.Field()]
        public int loster;
    }
    /// <summary>
    /// Audio playback settings: an int asset id, a loop flag, and float spatial blend, volume and
    /// distance limits.
    /// </summary>
    [UT_Config.Data("audio")]
    public class DAudio : UT_Config.Data
    {
        [UT_Config.Field()]
        public int asset;
        [UT_Config.Field()]
        public bool loop;
        [UT_Config.Field()]
        public float spatialBlend;
        [UT_Config.Field()]
        public float volume;
        [UT_Config.Field()]
        public float minDistance;
        [UT_Config.Field()]
        public float maxDistance;
    }
    /// <summary>
    /// Paint and effect colours for the red and blue sides, linked to TColor through ToTable.
    /// </summary>
    [UT_Config.Data("color"), UT_Config.ToTable(typeof(UT_Table.TColor))]
    public class DColor : UT_Config.Data
    {
        [UT_Config.Field()]
        public Color redPaint;
        [UT_Config.Field()]
        public Color bluePaint;
        [UT_Config.Field()]
        public Color redEffect;
        [UT_Config.Field()]
        public Color blueEffect;
    }
    [UT_Config.Data("matchColor"), UT_Config.ToTable(typeof(UT_Table.TMatchColor))]
    public class DMatchColor : UT_Config.Data
    {
        [UT_Config.Field()]
        public string color;
        [UT_Config.Field()]
        public string redColor;
        [UT_Config.Field()]
        public string greenColor;
        [UT_Config.Field()]
        public string blueColor;

        /// <summary>
        /// Finds a record whose color field equals the argument by passing a matching predicate to
        /// UT_Config.Data.GetData.
        /// </summary>
        public static DMatchColor GetMatchColor(string color)
        {
            return UT_Config.Data.GetData<DMatchColor>((UT_Config.Data data) =>
            {
                var item = data as DMatchColor;
                return item.color == color;
            });
        }

        /// <summary>
        /// Parses a comma-separated string of 0–255 ints into a Color. Anything other than exactly
        /// three values logs a message and yields white. Example: "255,128,0" gives (1, 0.502, 0)
        /// with alpha 1.
        /// </summary>
        public static Color ToColor(string txt)
        {
            var colorList = GetValueList<int>(txt, ',');
            if(colorList.Count != 3){
                UT_Utility.Debugger.Log("color配表颜色格式不对");
                return Color.white;
            }
            // One step of an 8-bit channel, so 255 maps to 1.
            var u = 1 / 255.0f;
            return new Color(colorList[0] * u, colorList[1] * u, colorList[2] * u);
        }

        /// <summary>
        /// The string is parsed again on every access; nothing is cached.
        /// </summary>
        public Color RedColor{
            get{
                return ToColor(redColor);
            }
        }


        public Color GreenColor{
            get{
                return ToColor(greenColor);
            }
        }


        public Color BlueColor{
            get{
                return ToColor(blueColor);
            }
        }
    }
    /// <summary>
    /// Per-role settings under the config name role: mesh paths, speeds and their factors, bullet
    /// capacity, use and recovery, audio and animation ids, and life and power limits with their
    /// regeneration timings.
    /// </summary>
    [UT_Config.Data("role")]
    public class DProfession : UT_Config.Data
    {
        [UT_Config.Field()]
        public string bodyMeshPath;
        [UT_Config.Field()]
        public string weaponMeshPath;
        [UT_Config.Field()]
        public byte brushLevel;
        [UT_Config.Field()]
        public int ambient;
        [UT_Config.Field()]
        public float move_speed;
        [UT_Config.Field()]
        public float sneak_speed;
        [UT_Config.Field()]
        public float move_fire_speed;
        [UT_Config.Field()]
        public float invade_speed_k;
        [UT_Config.Field()]
        public float security_speed_k;
        [UT_Config.Field()]
        public int bullet_capacity;
        [UT_Config.Field()]
        public int bullet_consume;
        [UT_Config.Field()]
        public float bullet_recover;
        [UT_Config.Field()]
        public float invade_bullet_k;
        [UT_Config.Field()]
        public float security_bullet_k;
        [UT_Config.Field()]
        public int born_audio;
        [UT_Config.Field()]
        public int death_audio;
        [UT_Config.Field()]
        public int move_audio;
        [UT_Config.Field()]
        public int body;
        [UT_Config.Field()]
        public int fashion;
        [UT_Config.Field()]
        public int weapon;
        [UT_Config.Field()]
        public int wing;
        [UT_Config.Field()]
        public int fire;
        [UT_Config.Field()]
        public int move_forward_fire;
        [UT_Config.Field()]
        public int move_back_fire;
        [UT_Config.Field()]
        public int move_left_fire;
        [UT_Config.Field()]
        public int move_right_fire;
        [UT_Config.Field()]
        public int trick;
        [UT_Config.Field()]
        public int ready_sneak;
        [UT_Config.Field()]
        public int run_sneak;
        [UT_Config.Field()]
        public int lifeMax;
        [UT_Config.Field()]
        public int powerMax;
        [UT_Config.Field()]
        public int autoUpLifeBeHitSecond;
        [UT_Config.Field()]
        public int autoUpLifeSecond;
        [UT_Config.Field()]
        public int autoUpPowerSecond;
        [UT_Config.Field()]
        public int sneakAutoUpLifeSecond;
        [UT_Config.Field()]
        public int sneakAutoUpPowerSecond;
    }
}
