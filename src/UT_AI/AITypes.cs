/*
 * Declares node-kind and run-status enums, plus interfaces for things that can be renamed,
 * rendered, or loaded from and saved to an XmlElement.
 */
using System.Xml;

namespace UT_AI
{
    public enum EKind
    {
        None,
        Node,
        Tree,
        Stalk,
        Branch,
        Leaf
    }

    public enum EStatus
    {
        /// <summary>
        /// Ready is 0, so an unset EStatus reads as Ready.
        /// </summary>
        Ready,
        Running,
        Failed,
        Succeeded,
        Cancelled
    }

    public interface IName
    {
        string name { get; }
        void Rename(string name);
    }

    public interface IRender
    {
        void Render();
    }

    public interface ISerialize
    {
        void Load(XmlElement current);
        void Save(XmlElement current);
    }
}
