/*
 * A console client for the CPhyGen RPC interface. It connects with RPCClient and wraps the
 * client's RPCCommand in an RPCScript. It then selects the standard, adds a named command, counts
 * the named commands and reads the last one's name through a raw marshalled call. Finally it runs
 * one script line and disconnects. Each step's result is printed; usage or connect errors exit
 * with 1, otherwise 0.
 */
using System;
using CPhyGenCtlRPC;

namespace CPhyGenCtlRPCExample
{
    // Drives a running CPhyGen (RPC enabled from its Connect menu): CPhyGenCtlRPCExample <host> <port>
    class Program
    {
        // command codes and constants of the CPhyGen RPC interface
        const int GET_NAMED_CMD_COUNT = 10, GET_NAMED_CMD_NAME = 11, EXECUTE_RPC_CMD_STRING = 1026;
        const int SET_VALTAVIK_STANDARD = 1153, STD_DSI = 0, GENERIC_SHORT_WRITE = 0x0403;

        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: CPhyGenCtlRPCExample <host> <port>");
                return 1;
            }
            RPCClient client = new RPCClient();
            // int.Parse throws on a port that isn't a number.
            int ret = client.Connect(args[0], int.Parse(args[1]));
            if (ret < 0)
            {
                Console.WriteLine("Can't connect to CPhyGen at {0}:{1} ({2})", args[0], args[1], ret);
                return 1;
            }
            // RPCScript issues its commands through this client's connection.
            RPCScript script = new RPCScript(client.RPCCommand);
            string err = "", status = "";

            ret = script.RPCCmd(SET_VALTAVIK_STANDARD, STD_DSI, ref err, ref status);
            Print("select the DSI standard", ret, err, status);
            ret = script.AddVALTAVIKCmd("RPC example", GENERIC_SHORT_WRITE, 0, false, 0, 0, 2, 0x11, 0x22, "", null, ref err, ref status);
            Print("add command \"RPC example\"", ret, err, status);
            int count = script.RPCCmd(GET_NAMED_CMD_COUNT, ref err, ref status);
            Print("named command count", count, err, status);

            // a query returns its value packed ahead of the error and status texts
            byte[] argBuf, resp = null, value = null;
            string name = "";
            // Named commands are counted from 0, so the last has index count - 1, which is 4 when
            // the count is 5.
            MyMarshal.MarshalArgs(out argBuf, count - 1);
            ret = client.RPCCommand(GET_NAMED_CMD_NAME, argBuf, ref resp);
            // The first parse splits the reply into the value bytes and the error and status
            // texts. The name is unpacked only if that parse succeeded.
            if (MyMarshal.ParseArgs(resp, ref value, ref err, ref status) >= 0)
                MyMarshal.ParseArgs(value, ref name);
            Print("name of the last command: \"" + name + "\"", ret, err, status);

            ret = script.RPCCmd(EXECUTE_RPC_CMD_STRING, "# SET_SORT_CMDS 1", ref err, ref status);
            Print("script line \"# SET_SORT_CMDS 1\"", ret, err, status);
            client.Disconnect();
            return 0;
        }

        static void Print(string what, int ret, string err, string status)
        {
            Console.WriteLine("{0}: returned {1}{2}, status \"{3}\"", what, ret, err != "" ? " (" + err + ")" : "", status);
        }
    }
}
