/*
 * Resolves type names read during deserialization, falling back to local Cmd, CmdDef and DCSCmdDef
 * for three PGRemote names, and to List<Cmd> for any unresolved generic List, whatever its element
 * type.
 */
using System;
using System.Runtime.Serialization;

namespace CPhyGen
{
    public class GenericBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Type.GetType returns null rather than throwing when the name can't be resolved,
            // which triggers the fallbacks.
            Type type = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));

            if (type == null)
            {
                if (typeName == "PGRemote.Cmd")
                    return typeof(Cmd);
                else if (typeName == "PGRemote.CmdDef")
                    return typeof(CmdDef);
                else if (typeName == "PGRemote.DCSCmdDef")
                    return typeof(DCSCmdDef);

                int gIndex = typeName.IndexOf('`');

                // Without a backtick, or with one at index zero, the type stays null.
                if (gIndex > 0)
                {
                    string fName = typeName.Substring(0, gIndex);

                    if (fName == "System.Collections.Generic.List")
                        type = typeof(System.Collections.Generic.List<Cmd>);
                }
            }
            return type;
        }
    }
}
