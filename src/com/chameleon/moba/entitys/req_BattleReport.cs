/*
 * Carries a report as a message: an int player id, two floats Owner and Enemy, and three ints
 * Netmax, Netmin and Netavg. write and read handle the SFSMessage base first, then these six
 * fields under keys equal to their names, in the same order.
 */
using com.chameleon.moba.data;

namespace com.chameleon.moba.entitys
{
    public class Req_BattleReport : SFSMessage
    {
        #region Req_BattleReport成员

        protected int Playerid;

        /// <summary>
        /// Owner and Enemy are floats, while the three Net fields are ints and hold whole numbers
        /// only.
        /// </summary>
        protected float Owner;

        protected float Enemy;

        /// <summary>
        /// Netmax, Netmin and Netavg are independent ints. Nothing here checks that Netmin ≤ Netavg
        /// ≤ Netmax, so the receiver gets them exactly as they were set.
        /// </summary>
        protected int Netmax;

        protected int Netmin;

        protected int Netavg;

        #region Req_BattleReport包装函数


        public int getPlayerid()
        {
            return Playerid;
        }

        public void setPlayerid(int val)
        {
            Playerid = val;
        }

        public float getOwner()
        {
            return Owner;
        }

        public void setOwner(float val)
        {
            Owner = val;
        }

        public float getEnemy()
        {
            return Enemy;
        }

        public void setEnemy(float val)
        {
            Enemy = val;
        }

        public int getNetmax()
        {
            return Netmax;
        }

        public void setNetmax(int val)
        {
            Netmax = val;
        }

        public int getNetmin()
        {
            return Netmin;
        }

        public void setNetmin(int val)
        {
            Netmin = val;
        }

        public int getNetavg()
        {
            return Netavg;
        }

        public void setNetavg(int val)
        {
            Netavg = val;
        }

        public static void writeEntity(Req_BattleReport entity, IEntityDataWriter writer)
        {
            entity.write(writer);
        }

        public override void write(IEntityDataWriter writer)
        {
            base.write(writer);
            writer.writeint("Playerid", Playerid);
            writer.writefloat("Owner", Owner);
            writer.writefloat("Enemy", Enemy);
            writer.writeint("Netmax", Netmax);
            writer.writeint("Netmin", Netmin);
            writer.writeint("Netavg", Netavg);
        }

        public static void readEntity(IEntityDataReader reader, Req_BattleReport entity)
        {
            entity.read(reader);
        }

        /// <summary>
        /// Mirrors write. A key missing from the source leaves its field at whatever the reader
        /// returns for it.
        /// </summary>
        public override void read(IEntityDataReader reader)
        {
            base.read(reader);
            Playerid = reader.readint("Playerid");
            Owner = reader.readfloat("Owner");
            Enemy = reader.readfloat("Enemy");
            Netmax = reader.readint("Netmax");
            Netmin = reader.readint("Netmin");
            Netavg = reader.readint("Netavg");
        }

        #endregion
        #endregion
    }
}
