using UnityEngine;

[RequireComponent(typeof(vp_FPWeapon))]
public class vp_FPWeaponReloader : vp_WeaponReloader
{
  
  // reload animation for this weapon
  public AnimationClip AnimationReload;

  protected ValmerexInventory valmerexInventory = null;

  /// <summary>
  /// caches component references
  /// </summary>
  protected override void Start()
  {

    base.Start();
        // Found by scene object name, so an AdvancedPlayer object with a ValmerexInventory must exist
        // when Start runs.
        valmerexInventory = GameObject.Find("AdvancedPlayer").GetComponent<ValmerexInventory>();

  }


  /// <summary>
  /// plays the reload animation when the player has started reloading
  /// </summary>
  protected override void OnStart_Reload() {

    base.OnStart_Reload();

    if (AnimationReload == null)
      return;

    // if no auto reload duration is defined, use the animation length
    if (m_Player.Reload.AutoDuration == 0)
      m_Player.Reload.AutoDuration = AnimationReload.length;

    // proceed with reload animation
    (m_Weapon as vp_FPWeapon).WeaponModel.animation.CrossFade(AnimationReload.name);
  }
  /// <summary>
  /// updates the ammo in the inventory when the player has finished reloading
  /// </summary>
  protected override void OnStop_Reload()
  {
    base.OnStop_Reload();
        // Writes ammo count plus clip count for Revolver Ammo, whatever weapon is current; e.g. 12
        // plus 6 stores 18.
        valmerexInventory.UpdateItem2("Revolver Ammo", (m_Player.CurrentWeaponAmmoCount.Get() + m_Player.CurrentWeaponClipCount.Get()));
    }
}
