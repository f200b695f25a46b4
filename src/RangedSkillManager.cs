/*
 * Handles a projectile's trigger hits on players: it ignores the caster and applies damage plus a
 * status effect by sending RPCs to the struck player's PhotonView. It then destroys itself. Only
 * copies whose component is enabled send RPCs, which means a single client reports each hit.
 */
using UnityEngine;

public class RangedSkillManager : MonoBehaviour
{
    /// <summary>
    /// Chooses which RPCs follow the damage. None falls back to per-name bonuses on skillName.
    /// </summary>
    public enum SkillType { Slow, Stun, SlowStun, None, Burn};

    public SkillType skillType;
    public string skillName;

    public int damage;
    public int viewID;
    public float stunTime;
    public float slowTime;


    private void OnTriggerEnter(Collider other)
    {
        // Colliders without the Player tag are ignored, so the projectile keeps flying through
        // them.
        if (other.tag == "Player")
        {
            PhotonView photonView = other.GetComponent<PhotonView>();
            PlayerManager pm = other.GetComponent<PlayerManager>();
            // Hitting the caster returns without destroying the projectile, so it passes through
            // its own thrower.
            if (photonView.viewID == viewID) { return; }
            // Unity still sends trigger events to disabled behaviours, so non-owner copies arrive
            // here. They vanish on contact without dealing damage.
            if (!enabled) { Destroy(gameObject); return; }
            if (skillType == SkillType.Stun)
            {
                photonView.RPC("TakeDamage", PhotonTargets.All, damage, viewID);
                photonView.RPC("Stunned", PhotonTargets.All, stunTime);
            } else if (skillType == SkillType.Slow)
            {
                photonView.RPC("TakeDamage", PhotonTargets.All, damage, viewID);
                photonView.RPC("Slowed", PhotonTargets.All, slowTime);
            } else if (skillType == SkillType.SlowStun)
            {
                photonView.RPC("TakeDamage", PhotonTargets.All, damage, viewID);
                photonView.RPC("Stunned", PhotonTargets.All, stunTime);
                photonView.RPC("Slowed", PhotonTargets.All, slowTime);
            } else if (skillType == SkillType.None)
            {
                // Bonuses depend on the target's state on this client. With damage 20, a burning
                // target takes 60 from Fireblast and a slowed target takes 40 from Icelance.
                if (skillName == "Fireblast")
                {
                    if (pm.burning)
                    {
                        photonView.RPC("TakeDamage", PhotonTargets.All, damage * 3, viewID);
                    } else
                    {
                        photonView.RPC("TakeDamage", PhotonTargets.All, damage, viewID);
                    }
                } else if (skillName == "Icelance")
                {
                    if (pm.slowed)
                    {
                        photonView.RPC("TakeDamage", PhotonTargets.All, damage * 2, viewID);
                    } else
                    {
                        photonView.RPC("TakeDamage", PhotonTargets.All, damage, viewID);
                    }
                } else
                {
                    photonView.RPC("TakeDamage", PhotonTargets.All, damage, viewID);
                }
                
            } else if (skillType == SkillType.Burn)
            {
                photonView.RPC("TakeDamage", PhotonTargets.All, damage, viewID);
                // Integer halving drops the remainder: 25 damage gives 12 burn damage, and 1 gives
                // 0. The burn damage goes out with the fixed 3f argument.
                int burnDamage = damage / 2;
                photonView.RPC("Burn", PhotonTargets.All, burnDamage, 3f, viewID);
            }

            Destroy(gameObject);
        }
    }
}
