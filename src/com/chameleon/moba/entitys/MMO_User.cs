/*
 * Holds a flat set of player fields and moves them through the keyed IEntityDataWriter and
 * IEntityDataReader, with each field stored under a key equal to its own name. write and read both
 * call the MMO_BaseUser version first, then handle the same 25 fields in the same order. Adding a
 * field therefore means adding it to both, with the same key and type. The four enum-typed fields
 * travel as single bytes and are cast back on read. The static writeEntity and readEntity helpers
 * only forward to the instance methods.
 */
using com.chameleon.moba.data;
using Sfs2X.Entities.Variables;

namespace com.chameleon.moba.entitys
{
    public class MMO_User : MMO_BaseUser
    {

        #region MMO_User成员

        /// <summary>
        /// Written and read as an int under the key "Id". When read through SFSUser2EntityReader, a
        /// missing variable leaves it 0.
        /// </summary>
        protected int Id;

        protected int Avatar;

        /// <summary>
        /// X and Z are the only two coordinates carried; this class has no Y field.
        /// </summary>
        protected float X;

        protected float Z;

        protected float Speed;

        /// <summary>
        /// Fwdmovex/Fwdmovez and Fwdfacex/Fwdfacez are two separate x/z float pairs, with each
        /// component under its own key. A read that lacks one key can leave that component at the
        /// reader's default while the other component is set.
        /// </summary>
        protected float Fwdmovex;

        protected float Fwdmovez;

        protected float Fwdfacex;

        protected float Fwdfacez;

        protected int Power;

        protected int Life;

        /// <summary>
        /// Weapon, Display, Faction and State are enums serialized with a (byte) cast. Each must
        /// keep its values within 0..255 to survive the round trip.
        /// </summary>
        protected WeaponType Weapon;

        protected PlayerDisplay Display;

        /// <summary>
        /// Createtime, Updatetime, Behittime, AuUpLifeT, AuUpPowerT and LastRebirth are longs. When
        /// read through SFSUser2EntityReader, each passes through a double and is truncated toward
        /// zero.
        /// </summary>
        protected long Createtime;

        protected long Updatetime;

        protected Faction Faction;

        protected PlayerState State;

        protected long Behittime;

        protected long AuUpLifeT;

        protected long AuUpPowerT;

        protected int Score;

        protected int FactionFactor;

        protected int Parentid;

        protected long LastRebirth;

        /// <summary>
        /// Sent and read as an int under the key "Lifeframe".
        /// </summary>
        protected int Lifeframe;

        #region MMO_User包装函数


        public int getId()
        {
            return Id;
        }

        public void setId(int val)
        {
            Id = val;
        }

        public int getAvatar()
        {
            return Avatar;
        }

        public void setAvatar(int val)
        {
            Avatar = val;
        }

        public float getX()
        {
            return X;
        }

        public void setX(float val)
        {
            X = val;
        }

        public float getZ()
        {
            return Z;
        }

        public void setZ(float val)
        {
            Z = val;
        }

        public float getSpeed()
        {
            return Speed;
        }

        public void setSpeed(float val)
        {
            Speed = val;
        }

        public float getFwdmovex()
        {
            return Fwdmovex;
        }

        public void setFwdmovex(float val)
        {
            Fwdmovex = val;
        }

        public float getFwdmovez()
        {
            return Fwdmovez;
        }

        public void setFwdmovez(float val)
        {
            Fwdmovez = val;
        }

        public float getFwdfacex()
        {
            return Fwdfacex;
        }

        public void setFwdfacex(float val)
        {
            Fwdfacex = val;
        }

        public float getFwdfacez()
        {
            return Fwdfacez;
        }

        public void setFwdfacez(float val)
        {
            Fwdfacez = val;
        }

        public int getPower()
        {
            return Power;
        }

        public void setPower(int val)
        {
            Power = val;
        }

        public int getLife()
        {
            return Life;
        }

        public void setLife(int val)
        {
            Life = val;
        }

        public WeaponType getWeapon()
        {
            return Weapon;
        }

        public void setWeapon(WeaponType val)
        {
            Weapon = val;
        }

        public PlayerDisplay getDisplay()
        {
            return Display;
        }

        public void setDisplay(PlayerDisplay val)
        {
            Display = val;
        }

        public long getCreatetime()
        {
            return Createtime;
        }

        public void setCreatetime(long val)
        {
            Createtime = val;
        }

        public long getUpdatetime()
        {
            return Updatetime;
        }

        public void setUpdatetime(long val)
        {
            Updatetime = val;
        }

        public Faction getFaction()
        {
            return Faction;
        }

        public void setFaction(Faction val)
        {
            Faction = val;
        }

        public PlayerState getState()
        {
            return State;
        }

        public void setState(PlayerState val)
        {
            State = val;
        }

        public long getBehittime()
        {
            return Behittime;
        }

        public void setBehittime(long val)
        {
            Behittime = val;
        }

        public long getAuUpLifeT()
        {
            return AuUpLifeT;
        }

        public void setAuUpLifeT(long val)
        {
            AuUpLifeT = val;
        }

        public long getAuUpPowerT()
        {
            return AuUpPowerT;
        }

        public void setAuUpPowerT(long val)
        {
            AuUpPowerT = val;
        }

        public int getScore()
        {
            return Score;
        }

        public void setScore(int val)
        {
            Score = val;
        }

        public int getFactionFactor()
        {
            return FactionFactor;
        }

        public void setFactionFactor(int val)
        {
            FactionFactor = val;
        }

        public int getParentid()
        {
            return Parentid;
        }

        public void setParentid(int val)
        {
            Parentid = val;
        }

        public long getLastRebirth()
        {
            return LastRebirth;
        }

        public void setLastRebirth(long val)
        {
            LastRebirth = val;
        }

        public int getLifeframe()
        {
            return Lifeframe;
        }

        public void setLifeframe(int val)
        {
            Lifeframe = val;
        }

        /// <summary>
        /// Static form of write for callers that hold the entity and the writer separately; it only
        /// forwards to the instance method.
        /// </summary>
        public static void writeEntity(MMO_User entity, IEntityDataWriter writer)
        {
            entity.write(writer);
        }

        public override void write(IEntityDataWriter writer)
        {
            // base.write runs first, so the MMO_BaseUser fields are included along with the 25
            // fields below.
            base.write(writer);
            writer.writeint("Id", Id);
            writer.writeint("Avatar", Avatar);
            writer.writefloat("X", X);
            writer.writefloat("Z", Z);
            writer.writefloat("Speed", Speed);
            writer.writefloat("Fwdmovex", Fwdmovex);
            writer.writefloat("Fwdmovez", Fwdmovez);
            writer.writefloat("Fwdfacex", Fwdfacex);
            writer.writefloat("Fwdfacez", Fwdfacez);
            writer.writeint("Power", Power);
            writer.writeint("Life", Life);
            // Each enum is narrowed to a byte here; read restores it with the matching cast from
            // readbyte.
            writer.writebyte("Weapon", (byte) Weapon);
            writer.writebyte("Display", (byte) Display);
            writer.writelong("Createtime", Createtime);
            writer.writelong("Updatetime", Updatetime);
            writer.writebyte("Faction", (byte) Faction);
            writer.writebyte("State", (byte) State);
            writer.writelong("Behittime", Behittime);
            writer.writelong("AuUpLifeT", AuUpLifeT);
            writer.writelong("AuUpPowerT", AuUpPowerT);
            writer.writeint("Score", Score);
            writer.writeint("FactionFactor", FactionFactor);
            writer.writeint("Parentid", Parentid);
            writer.writelong("LastRebirth", LastRebirth);
            writer.writeint("Lifeframe", Lifeframe);
        }

        public static void readEntity(IEntityDataReader reader, MMO_User entity)
        {
            entity.read(reader);
        }

        public override void read(IEntityDataReader reader)
        {
            // base.read restores the MMO_BaseUser fields before the ones below. Each key matches
            // the one used in write, so renaming a key on one side silently zeroes that field on
            // the other.
            base.read(reader);
            Id = reader.readint("Id");
            Avatar = reader.readint("Avatar");
            X = reader.readfloat("X");
            Z = reader.readfloat("Z");
            Speed = reader.readfloat("Speed");
            Fwdmovex = reader.readfloat("Fwdmovex");
            Fwdmovez = reader.readfloat("Fwdmovez");
            Fwdfacex = reader.readfloat("Fwdfacex");
            Fwdfacez = reader.readfloat("Fwdfacez");
            Power = reader.readint("Power");
            Life = reader.readint("Life");
            // readbyte yields a byte that is cast back to the enum. Through SFSUser2EntityReader,
            // that byte is the variable's int value narrowed with an unchecked cast.
            Weapon = (WeaponType) reader.readbyte("Weapon");
            Display = (PlayerDisplay) reader.readbyte("Display");
            // Through SFSUser2EntityReader, this long comes from GetDoubleValue truncated toward
            // zero.
            Createtime = reader.readlong("Createtime");
            Updatetime = reader.readlong("Updatetime");
            Faction = (Faction) reader.readbyte("Faction");
            State = (PlayerState) reader.readbyte("State");
            Behittime = reader.readlong("Behittime");
            AuUpLifeT = reader.readlong("AuUpLifeT");
            AuUpPowerT = reader.readlong("AuUpPowerT");
            Score = reader.readint("Score");
            FactionFactor = reader.readint("FactionFactor");
            Parentid = reader.readint("Parentid");
            LastRebirth = reader.readlong("LastRebirth");
            Lifeframe = reader.readint("Lifeframe");
        }

        #endregion

        #endregion

    }
}
