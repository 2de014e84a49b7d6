using com.chameleon.moba.data;

namespace com.chameleon.moba.entitys
{
    /// <summary>
    /// Message carrying two strings, ErrorCode and Reqiestid, on top of the SFSMessage fields. The
    /// get/set pairs expose them. write and read handle the base fields and then both strings under
    /// keys equal to the field names, and the static helpers forward to the instance methods.
    /// </summary>
    public class s2c_error : SFSMessage
    {
        protected string ErrorCode;
        protected string Reqiestid;

        public s2c_error ()
        {
        }

        public string getErrorCode()
        {
            return (this.ErrorCode);
        }

        public void setErrorCode(string val)
        {
            this.ErrorCode = val;
        }

        public string getReqiestid()
        {
            return (this.Reqiestid);
        }

        public void setReqiestid(string val)
        {
            this.Reqiestid = val;
        }


        public static void writeEntity(s2c_error entity, IEntityDataWriter writer)
        {
            entity.write(writer);
        }

        public override void write(IEntityDataWriter writer)
        {
            base.write(writer);
            // The keys are the exact field names, including the spelling "Reqiestid"; read must
            // use the same strings to recover the values.
            writer.writestring("ErrorCode", this.ErrorCode);
            writer.writestring("Reqiestid", this.Reqiestid);
        }

        public static void readEntity(IEntityDataReader reader, s2c_error entity)
        {
            entity.read(reader);
        }

        public override void read(IEntityDataReader reader)
        {
            base.read(reader);
            this.ErrorCode = reader.readstring("ErrorCode");
            this.Reqiestid = reader.readstring("Reqiestid");
        }
    }
}
