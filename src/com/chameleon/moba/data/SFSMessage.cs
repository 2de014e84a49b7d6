/*
 * Concrete message base that serializes through SFSObject. Decoding wraps the incoming object in
 * an SFSObject2EntityReader and runs read. Encoding runs write into a fresh SFSEntity2ObjectWriter
 * and returns that writer as the payload. Subclasses therefore only override read and write.
 */
using System;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using com.chameleon.moba.data;

namespace com.chameleon.moba.data
{
    public class SFSMessage : AbsMessage
    {
        public SFSMessage()
        {
        }
        public Action<SFSMessage> respond;
        public override void decode(object val)
        {
            // The argument must be an ISFSObject, or the cast throws InvalidCastException;
            // BattleRoomAgent passes the response's data object here.
            SFSObject2EntityReader reader = new SFSObject2EntityReader((Sfs2X.Entities.Data.ISFSObject)val);
            this.read(reader);
        }

        public override object encode()
        {
            SFSEntity2ObjectWriter objwriter = new SFSEntity2ObjectWriter();
            this.write(objwriter);
            // The writer is itself an SFSObject, so the returned value can be posted as the
            // request payload directly.
            return objwriter;
        }

        /// <summary>
        /// for debug
        /// </summary>
        /// <returns></returns>
        public override string dump()
        {
            // Re-encodes the current field values on every call, so the dump reflects the state at
            // the time it is taken.
            var obj = (SFSEntity2ObjectWriter)this.encode();
            return string.Format("[{0}]\n{1}", this.getName(), obj.GetDump());
        }
    }
}
