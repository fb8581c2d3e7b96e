/*
 * Declares RPCErrs, an empty subclass of ERR that adds no members.
 */
namespace CPhyGen
{
	public class RPCErrs : ERR
	{

	}
}
