// Stand-in for the SmartFoxServer 2X client API (Sfs2X.Entities: User, Room, MMO items and their variables): not the real client.
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Entities.Variables
{
    /// <summary>A named value as the server typed it: GetIntValue on a double variable throws.</summary>
    public class UserVariable
    {
        internal readonly object Value;
        internal UserVariable(object value) { Value = value; }
        public int GetIntValue() { return (int)Value; }
        public double GetDoubleValue() { return (double)Value; }
        public string GetStringValue() { return (string)Value; }
    }

    public interface IMMOItemVariable
    {
        int GetIntValue();
        double GetDoubleValue();
        string GetStringValue();
    }

    public class MMOItemVariable : UserVariable, IMMOItemVariable
    {
        internal MMOItemVariable(object value) : base(value) { }
    }
}

namespace Sfs2X.Entities
{
    public class User
    {
        internal readonly Dictionary<string, UserVariable> Vars = new Dictionary<string, UserVariable>();
        internal User(int id, string name, bool isItMe) { Id = id; Name = name; IsItMe = isItMe; }
        public int Id { get; private set; }
        public string Name { get; private set; }
        public bool IsItMe { get; private set; }
        public UserVariable GetVariable(string name) { UserVariable v; return Vars.TryGetValue(name, out v) ? v : null; }
    }

    public interface IMMOItem
    {
        int Id { get; }
        IMMOItemVariable GetVariable(string name);
    }

    public class MMOItem : IMMOItem
    {
        internal readonly Dictionary<string, MMOItemVariable> Vars = new Dictionary<string, MMOItemVariable>();
        internal MMOItem(int id) { Id = id; }
        public int Id { get; private set; }
        public IMMOItemVariable GetVariable(string name) { MMOItemVariable v; return Vars.TryGetValue(name, out v) ? v : null; }
    }

    /// <summary>Holds the users and items the client has been told of in this room.</summary>
    public class Room
    {
        internal readonly Dictionary<int, User> Users = new Dictionary<int, User>();
        internal readonly Dictionary<int, MMOItem> Items = new Dictionary<int, MMOItem>();
        public int UserCount { get { return Users.Count; } }

        /// <summary>Applies the variables of a wire entry ({id, n, v}); a null value deletes the variable.</summary>
        internal static void Merge<T>(Dictionary<string, T> vars, ISFSObject v, System.Func<object, T> make)
        {
            foreach (var e in ((SFSObject)v).Items)
                if (e.Value == null) vars.Remove(e.Key); else vars[e.Key] = make(e.Value);
        }
    }
}
