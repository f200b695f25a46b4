/*
 * Plays each player's skill visuals and sounds as Photon RPCs, so every client that receives a
 * call shows the same effect on its copy of the player. Most handlers rewind and play a set of
 * Inspector-assigned particle systems and fire a one-shot clip. Paired Start and Stop handlers
 * bracket lasting effects. The Throw handlers spawn a projectile on every client, but only the
 * owner's copy is armed with damage.
 */
using UnityEngine;

public class PlayerVisualRPC : MonoBehaviour
{
    #region Warrior
    /// <summary>
    /// Every effect pairs particle arrays with an AudioSource and clip set in the Inspector. An
    /// unassigned source or a null array entry throws when its RPC runs.
    /// </summary>
    [SerializeField] ParticleSystem[] chargeFXS;
    [SerializeField] AudioClip chargeClip;
    [SerializeField] AudioClip chargeExtraClip;
    [SerializeField] AudioSource chargeSourceFX;
    [SerializeField] AudioSource charge_extraSourceFX;

    [SerializeField] ParticleSystem[] bladestormFXS;
    [SerializeField] AudioClip bladestormClip;
    [SerializeField] AudioSource bladeStormSourceFX;
    [SerializeField] AudioSource bladeStorm_extraSourceFX;

    [SerializeField] ParticleSystem[] slashFX;
    [SerializeField] AudioClip[] slashClips;
    [SerializeField] AudioSource slash_SoruceFX;

    [SerializeField] AudioSource critical_SourceFX;
    [SerializeField] ParticleSystem[] criticalFXS;
    [SerializeField] AudioClip[] criticalStrikeClips;

    [SerializeField] AudioSource cheapShotSource;
    [SerializeField] ParticleSystem[] cheapShotFXS;

    [SerializeField] AudioSource hamstringSource;
    [SerializeField] ParticleSystem[] hamstringFXS;

    [SerializeField] AudioSource sprintSource;
    [SerializeField] ParticleSystem[] sprintFXS;
    [SerializeField] AudioClip sprintClip;

    [SerializeField] AudioSource enrageSource;
    [SerializeField] ParticleSystem[] enrageFXS;
    [SerializeField] AudioClip enrageClip;

    [SerializeField] AudioClip teleportClip;
    [SerializeField] ParticleSystem[] teleportFXS;
    [SerializeField] AudioSource teleportSource;

    [SerializeField] AudioSource frostNovaSource;
    [SerializeField] AudioClip frostNovaClip;
    [SerializeField] ParticleSystem[] frostNovaFXS;

    [SerializeField] AudioSource fireNovaSource;
    [SerializeField] AudioClip fireNovaClip;
    [SerializeField] ParticleSystem[] fireNovaFXS;

    [SerializeField] AudioSource thunderNovaSource;
    [SerializeField] AudioClip thunderNovaClip;
    [SerializeField] ParticleSystem[] thunderNovaFXS;

    [SerializeField] AudioSource battlecrySource;
    [SerializeField] AudioClip battlecryClip;
    [SerializeField] ParticleSystem[] battlecryFXS;

    [SerializeField] AudioSource holyLightSource;
    [SerializeField] AudioClip holyLightClip;
    [SerializeField] ParticleSystem[] holyLightFXS;

    [SerializeField] AudioSource cleanseSource;
    [SerializeField] AudioClip cleanseClip;
    [SerializeField] ParticleSystem[] cleanseFXS;

    /// <summary>
    /// Projectile prefabs. Each one must carry a RangedSkillManager, and all of them spawn at
    /// skillFirePoint's position and rotation.
    /// </summary>
    [SerializeField] GameObject thunderbolt;
    [SerializeField] GameObject fireball;
    [SerializeField] GameObject fireblast;
    [SerializeField] GameObject frostbolt;
    [SerializeField] GameObject icelance;
    [SerializeField] Transform skillFirePoint;
    #endregion


    [PunRPC]
    public void rpc_MeleeAttackFX()
    {
        // Setting time to 0 before Play restarts a system that is still running, so repeated
        // swings replay from the start instead of carrying on mid-effect.
        foreach(ParticleSystem ps in slashFX)
        {
            ps.time = 0;
            ps.Play();
        }
    }

    [PunRPC]
    public void rpc_MeleeAttackSound()
    {
        // The int overload of Random.Range excludes the upper bound, so any index from 0 to
        // Length-1 can be chosen. The array must therefore hold at least one clip. PlayOneShot
        // lets quick repeats overlap instead of cutting each other off.
        slash_SoruceFX.PlayOneShot(slashClips[Random.Range(0, slashClips.Length)]);
        
    }

    #region Warrior

    [PunRPC]
    public void rpc_CriticalAttackFX()
    {
        foreach (ParticleSystem ps in criticalFXS)
        {
            ps.time = 0;
            ps.Play();
        }
    }

    [PunRPC]
    public void rpc_CriticalAttackSound()
    {
        critical_SourceFX.PlayOneShot(criticalStrikeClips[Random.Range(0, criticalStrikeClips.Length)]);
    }

    [PunRPC]
    public void rpc_CheapShotFX()
    {
        
        foreach (ParticleSystem ps in cheapShotFXS)
        {
            ps.time = 0;
            ps.Play();
        }
    }
    
    [PunRPC]
    public void rpc_CheapShotSound()
    {
        // Reuses the melee slash clips, so it needs no clip field of its own; hamstring does the
        // same below.
        cheapShotSource.PlayOneShot(slashClips[Random.Range(0, slashClips.Length)]);
    }

    [PunRPC]
    public void rpc_HamstringFX()
    {
        
        foreach (ParticleSystem ps in hamstringFXS)
        {
            ps.time = 0;
            ps.Play();
        }
    }

    [PunRPC]
    public void rpc_HamstringSound()
    {
        hamstringSource.PlayOneShot(slashClips[Random.Range(0, slashClips.Length)]);
    }

    [PunRPC]
    public void rpc_SprintStart()
    {
        // The clip plays once at the start. rpc_SprintEnd only stops the particles, so it does not
        // cut off this sound.
        sprintSource.PlayOneShot(sprintClip);
        foreach (ParticleSystem ps in sprintFXS)
        {
            ps.time = 0;
            ps.Play();
        }
    }

    [PunRPC]
    public void rpc_SprintEnd()
    {
        foreach (ParticleSystem ps in sprintFXS)
        {
            ps.time = 0;
            // Stop with its default behaviour halts emission but lets particles already emitted
            // finish their lifetime, so the effect fades out rather than vanishing.
            ps.Stop();
        }
    }

    [PunRPC]
    public void rpc_EnrageStart()
    {
        enrageSource.PlayOneShot(enrageClip);
        foreach (ParticleSystem ps in enrageFXS)
        {
            ps.time = 0;
            ps.Play();
        }
    }

    [PunRPC]
    public void rpc_EnrageEnd()
    {
        foreach (ParticleSystem ps in enrageFXS)
        {
            ps.time = 0;
            ps.Stop();
        }
    }

    [PunRPC]
    public void rpc_Teleport(Vector3 nextpos)
    {
        // Each receiving client moves its own copy straight to nextpos and then plays the effects.
        transform.position = nextpos;
        
        teleportSource.PlayOneShot(teleportClip);
        foreach (ParticleSystem ps in teleportFXS)
        {
            ps.time = 0;
            ps.Play();
        }
    }

    #endregion

    #region Mage

    [PunRPC]
    public void rpc_ThrowIcelance(int damage, int viewID)
    {
        // Every client spawns the projectile so that all players see it. The caster's viewID is
        // set on every copy so that RangedSkillManager can skip collisions with the caster.
        GameObject icelanceIns = Instantiate(icelance, skillFirePoint.position, skillFirePoint.rotation);
        icelanceIns.GetComponent<RangedSkillManager>().viewID = viewID;
        // Only the owner enables the manager and gives it damage. RangedSkillManager destroys a
        // copy whose component is not enabled on player contact without sending any RPC, so one
        // client reports the hit.
        if (GetComponent<PhotonView>().isMine)
        {
            RangedSkillManager rs = icelanceIns.GetComponent<RangedSkillManager>();
            rs.enabled = true;
            rs.damage = damage;
            rs.viewID = viewID;
        }
    }

    [PunRPC]
    public void rpc_ThrowFrostbolt(int damage, int viewID)
    {
        GameObject frostboltIns = Instantiate(frostbolt, skillFirePoint.position, skillFirePoint.rotation);
        frostboltIns.GetComponent<RangedSkillManager>().viewID = viewID;
        if (GetComponent<PhotonView>().isMine)
        {
            RangedSkillManager rs = frostboltIns.GetComponent<RangedSkillManager>();
            rs.enabled = true;
            rs.damage = damage;
            rs.viewID = viewID;
        }
    }


    [PunRPC]
    public void rpc_ThrowFireball(int damage, int viewID)
    {
        GameObject fireballIns = Instantiate(fireball, skillFirePoint.position, skillFirePoint.rotation);
        fireballIns.GetComponent<RangedSkillManager>().viewID = viewID;
        if (GetComponent<PhotonView>().isMine)
        {
            RangedSkillManager rs = fireballIns.GetComponent<RangedSkillManager>();
            rs.enabled = true;
            rs.damage = damage;
            rs.viewID = viewID;
        }
    }


    [PunRPC]
    public void rpc_ThrowFireblast(int damage, int viewID)
    {
        GameObject fireblastIns = Instantiate(fireblast, skillFirePoint.position, skillFirePoint.rotation);
        fireblastIns.GetComponent<RangedSkillManager>().viewID = viewID;
        if (GetComponent<PhotonView>().isMine)
        {
            RangedSkillManager rs = fireblastIns.GetComponent<RangedSkillManager>();
            rs.enabled = true;
            rs.damage = damage;
            rs.viewID = viewID;
        }
    }


    [PunRPC]
    public void rpc_ThrowThunderbolt(int damage, int viewID)
    {
        GameObject thunderboltIns = Instantiate(thunderbolt, skillFirePoint.position, skillFirePoint.rotation);
        thunderboltIns.GetComponent<RangedSkillManager>().viewID = viewID;
        if (GetComponent<PhotonView>().isMine)
        {
            RangedSkillManager rs = thunderboltIns.GetComponent<RangedSkillManager>();
            rs.enabled = true;
            rs.damage = damage;
            rs.viewID = viewID;
        }
    }

    [PunRPC]
    public void rpc_Frostnova()
    {
        // The three nova handlers share the same shape: one clip plus a rewound set of particle
        // systems, with no Stop counterpart.
        frostNovaSource.PlayOneShot(frostNovaClip);
        foreach (ParticleSystem ps in frostNovaFXS)
        {
            ps.time = 0;
            ps.Play();
        }
        
    }

    [PunRPC]
    public void rpc_Firenova()
    {
        fireNovaSource.PlayOneShot(fireNovaClip);
        foreach (ParticleSystem ps in fireNovaFXS)
        {
            ps.time = 0;
            ps.Play();
        }

    }

    [PunRPC]
    public void rpc_Thundernova()
    {
        thunderNovaSource.PlayOneShot(thunderNovaClip);
        foreach (ParticleSystem ps in thunderNovaFXS)
        {
            ps.time = 0;
            ps.Play();
        }
    }

    [PunRPC]
    public void rpc_Battlecry()
    {
        battlecrySource.PlayOneShot(battlecryClip);
        foreach (ParticleSystem ps in battlecryFXS)
        {
            ps.time = 0;
            ps.Play();
        }
    }

    [PunRPC]
    public void rpc_Holylight()
    {
        holyLightSource.PlayOneShot(holyLightClip);
        foreach (ParticleSystem ps in holyLightFXS)
        {
            ps.time = 0;
            ps.Play();
        }
    }

    [PunRPC]
    public void rpc_Cleanse()
    {
        cleanseSource.PlayOneShot(cleanseClip);
        foreach (ParticleSystem ps in cleanseFXS)
        {
            ps.time = 0;
            ps.Play();
        }
    }


    #endregion
    
    #region Skills
    
    
    
    [PunRPC]
    public void rpc_StartChargeFX()
    {
        // Charge sound plays once. rpc_StopChargeFX stops only the particles.
        chargeSourceFX.PlayOneShot(chargeClip);
        foreach (ParticleSystem ps in chargeFXS)
        {
            ps.time = 0;
            ps.Play();
        }
    }

    [PunRPC]
    public void rpc_StopChargeFX()
    {
        foreach (ParticleSystem ps in chargeFXS)
        {
            ps.time = 0;
            ps.Stop();
        }
    }

    [PunRPC]
    public void rpc_StartBladestorm()
    {
        foreach (ParticleSystem ps in bladestormFXS)
        {
            ps.time = 0;
            ps.Play();
        }
        // Uses Play on the sources, not PlayOneShot, so each source's assigned clip runs and can
        // be ended by the matching Stop calls in rpc_StopBladestorm.
        bladeStormSourceFX.Play();
        bladeStorm_extraSourceFX.Play();
    }

    [PunRPC]
    public void rpc_StopBladestorm()
    {
        foreach (ParticleSystem ps in bladestormFXS)
        {
            ps.time = 0;
            ps.Stop();
        }
        // Stops both sources, including the extra layer, so no bladestorm sound outlives the
        // particles.
        bladeStormSourceFX.Stop();
        bladeStorm_extraSourceFX.Stop();
    }


    #endregion
}
