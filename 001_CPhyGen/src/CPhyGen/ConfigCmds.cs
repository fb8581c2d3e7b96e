/*
 * Declares ConfigCmds, a public class with no members or behavior.
 */
namespace CPhyGen
{
	public class ConfigCmds
	{
	}
}
