// Stand-in for the UFPS first-person framework (vp_*): vp_Switch; not the real library, using it sends its message to its target.
using UnityEngine;

/// <summary>
/// Something the player can use (a door, a campfire, the car). Using it sends TargetMessage to
/// every script on Target. InteractText and m_InteractCrosshair are the prompt and crosshair UFPS
/// would show; here they are only kept.
/// </summary>
public class vp_Switch : MonoBehaviour
{
	public GameObject Target;
	public string TargetMessage = "";
	public string InteractText = "";
	public Texture m_InteractCrosshair;

	/// <summary>
	/// Host entry: the player uses the switch. When the switch is enabled, its object active and it
	/// has a target and a message, sends the message to the target and returns true.
	/// </summary>
	public bool TryInteract(vp_FPPlayerEventHandler player)
	{
		if (!enabled || !gameObject.activeInHierarchy)
			return false;
		if (Target == null || string.IsNullOrEmpty(TargetMessage))
			return false;
		Target.SendMessage(TargetMessage);
		return true;
	}
}
