// Stand-in for the UFPS first-person framework (vp_*): vp_ItemIdentifier; not the real library, it tells which item type an object stands for.
using UnityEngine;

/// <summary>On a weapon (or pickup) object: the item type it stands for.</summary>
public class vp_ItemIdentifier : MonoBehaviour
{
	public vp_ItemType Type;

	public vp_ItemType GetItemType()
	{
		return Type;
	}
}
