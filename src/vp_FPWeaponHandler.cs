using UnityEngine;

public class vp_FPWeaponHandler : vp_WeaponHandler
{
  /// <summary>
  /// starts a reload automatically if this is enabled
  /// </summary>
  protected virtual bool OnAttempt_AutoReload() {

    // Returning false reports the automatic reload attempt as refused.
    if (!ReloadAutomatically)
      return false;

    return m_Player.Reload.TryStart(true);
  }
}
