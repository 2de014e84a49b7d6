/*
 * Carries a join request as a message: a string Playername and six ints Model, Head, Body, Footer,
 * Hand and Weapon. write and read handle the SFSMessage base first, then these seven fields under
 * keys equal to their names, in the same order.
 */
using com.chameleon.moba.data;

namespace com.chameleon.moba.entitys
{
    public class Req_JoinRoom : SFSMessage
    {
        #region Req_JoinRoom成员

        /// <summary>
        /// The only string field among these message classes. With SFSUser2EntityReader, a missing
        /// key reads as string.Empty rather than null.
        /// </summary>
        protected string Playername;

        protected int Model;

        protected int Head;

        protected int Body;

        protected int Footer;

        protected int Hand;

        /// <summary>
        /// An int here, whereas MMO_User holds its weapon as the WeaponType enum sent as a byte.
        /// The two classes use different wire types under the same "Weapon" key.
        /// </summary>
        protected int Weapon;

        #region Req_JoinRoom包装函数


        public string getPlayername()
        {
            return Playername;
        }

        public void setPlayername(string val)
        {
            Playername = val;
        }

        public int getModel()
        {
            return Model;
        }

        public void setModel(int val)
        {
            Model = val;
        }

        public int getHead()
        {
            return Head;
        }

        public void setHead(int val)
        {
            Head = val;
        }

        public int getBody()
        {
            return Body;
        }

        public void setBody(int val)
        {
            Body = val;
        }

        public int getFooter()
        {
            return Footer;
        }

        public void setFooter(int val)
        {
            Footer = val;
        }

        public int getHand()
        {
            return Hand;
        }

        public void setHand(int val)
        {
            Hand = val;
        }

        public int getWeapon()
        {
            return Weapon;
        }

        public void setWeapon(int val)
        {
            Weapon = val;
        }

        public static void writeEntity(Req_JoinRoom entity, IEntityDataWriter writer)
        {
            entity.write(writer);
        }

        public override void write(IEntityDataWriter writer)
        {
            base.write(writer);
            // Playername goes first after the base fields, and read takes it back with readstring
            // under the same key.
            writer.writestring("Playername", Playername);
            writer.writeint("Model", Model);
            writer.writeint("Head", Head);
            writer.writeint("Body", Body);
            writer.writeint("Footer", Footer);
            writer.writeint("Hand", Hand);
            writer.writeint("Weapon", Weapon);
        }

        public static void readEntity(IEntityDataReader reader, Req_JoinRoom entity)
        {
            entity.read(reader);
        }

        /// <summary>
        /// Mirrors write field for field. A field added to write alone is left unchanged by read.
        /// </summary>
        public override void read(IEntityDataReader reader)
        {
            base.read(reader);
            Playername = reader.readstring("Playername");
            Model = reader.readint("Model");
            Head = reader.readint("Head");
            Body = reader.readint("Body");
            Footer = reader.readint("Footer");
            Hand = reader.readint("Hand");
            Weapon = reader.readint("Weapon");
        }

        #endregion
        #endregion
    }
}
