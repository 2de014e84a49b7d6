/*
 * Declares an empty class with only a default constructor and no serialization members of its own.
 */
using Sfs2X.Entities;
using Sfs2X.Entities.Variables;

namespace AssemblyCSharp
{
    public class SFSEntity2UserVariableWriter 
    {
        public SFSEntity2UserVariableWriter()
        {
        }
    }
}
