// Stand-in for Steamworks.NET's ControllerHandle_t (namespace Steamworks): not the real library.
// The handle of a connected Steam controller; none is ever connected here.
namespace Steamworks
{
	public struct ControllerHandle_t
	{
	}
}
