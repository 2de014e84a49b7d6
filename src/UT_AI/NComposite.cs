/*
 * Base for branch nodes, which always accept more children; its indexer returns null for an index
 * outside 0 to childCount-1 instead of throwing.
 */
namespace UT_AI
{
    [ATag(EKind.Branch)]
    public abstract class NComposite : Node
    {
        public Node this[int index]
        {
            get
            {
                if (index >= 0 && index < childCount)
                    return m_children[index];
                return null;
            }
        }

        public override bool spawn
        {
            get { return true; }
        }
    }
}
