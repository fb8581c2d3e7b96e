/*
 * Handler signature: command number and argument bytes in, response bytes by reference.
 */
namespace CPhyGenCtlRPC {
    public delegate int RPCCallback(int cmd, byte[] args, ref byte[] resp);
}
