/*
 * Base type for item entities: BattleRoomAgent keeps these in its item map and fills them through
 * read.
 */
using com.chameleon.moba.data;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

namespace com.chameleon.moba.data
{
    public class MMO_BaseItem : SFSMessage
    {
        public MMO_BaseItem()
        {
        }
    }
}
