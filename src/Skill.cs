/*
 * Runs one equipped ability slot for the local player. SkillSetup binds the slot to the player
 * found through the world manager and copies its cooldown, Update drains the cooldown sprite, and
 * each public skill method checks readiness and then drives animation, effects and hits through
 * Photon RPCs sent to all clients. Readiness is read only from cdSprite.fillAmount, which reaches
 * zero once the time since the last cast equals the cooldown. Each cast resets that time. Melee
 * and nova skills find targets with an overlap sphere around the character model, skip any
 * PhotonView owned by this client, and deliver damage or status effects after short coroutine
 * delays. Aimed spells are split into a Start call, which shows an arrow and takes the player-wide
 * canUseSkill lock, and an End call, which fires or cancels; every slot of the same player is
 * blocked while one spell is aiming.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Skill : MonoBehaviour {

    /// <summary>
    /// Resolved in SkillSetup and dereferenced by every skill, so SkillSetup must run before any
    /// skill method is called.
    /// </summary>
    private PlayerManager pm;
    /// <summary>
    /// Source of cooldownTime and of durationTime, which the timed skills (sprint, stun, poison,
    /// bleed, hamstring, enrage) read when they run.
    /// </summary>
    public SkillDatabase.SkillBase sb;
    /// <summary>
    /// Overwritten by sb.cooldownTime in SkillSetup; it is the divisor of the fill ratio in Update.
    /// </summary>
    private float cooldown = 10f;
    /// <summary>
    /// Seconds since the last cast. It grows without bound while the slot is bound, and every
    /// successful cast resets it to zero.
    /// </summary>
    private float currentCooldown;
    /// <summary>
    /// Stays false until SkillSetup, so Update leaves the timer and sprite untouched before the
    /// slot is bound.
    /// </summary>
    private bool isCompleted;
    public UISprite cdSprite;
    public float sfxWaitTimer;
    /// <summary>
    /// Transform of the player's animator. Its position is both the sphere center and the distance
    /// origin for every area hit in this class.
    /// </summary>
    private Transform human;
    private PlayerStats ps;
    private Vector3 nextTeleportPos;

    /// <summary>
    /// Per-spell aiming flags. Each is true only between a successful Start call and the matching
    /// End or cancel.
    /// </summary>
    private bool isCasting, isIceLance, isFrostBolt, isFireball, isFireblast, isThunderbolt;

    /// <summary>
    /// Starting currentCooldown at zero means a newly bound slot shows a full sprite and cannot be
    /// used until one full cooldown has passed.
    /// </summary>
    public void SkillSetup(SkillDatabase.SkillBase _sb)
    {
        // Looks the manager up by name. If that object or its EquipmentManager is absent, this
        // line throws a NullReferenceException.
        pm = GameObject.Find("_WorldManager").GetComponent<EquipmentManager>().myPlayer;
        sb = _sb;
        cooldown = sb.cooldownTime;
        currentCooldown = 0;
        human = pm.anim.transform;
        ps = pm.GetComponent<PlayerStats>();
        isCompleted = true;
    }

    void Update()
    {
        if(isCompleted)
        {
            currentCooldown += Time.deltaTime;

            // Example: with a cooldown of 10 and 4 s elapsed, this gives 0.6. At 10 s it reaches
            // 0, which every skill treats as ready, and it keeps falling below zero after that.
            cdSprite.fillAmount = 1 - (currentCooldown / cooldown);
        }
    }
    #region //JUGGERNAUT
    public void Melee()
    {
        // Guard shared by most skills. A stunned player cannot cast, and neither can one whose
        // canUseSkill lock is held by an aiming spell in any slot.
        if(!pm.canUseSkill || pm.stunned)
            return;

        // The sprite value changes only in Update, so this reads the cooldown as of the last
        // frame.
        if (cdSprite.fillAmount <= 0)
        {
            // The cooldown restarts here, before targeting, so a swing that finds no one still
            // costs the full cooldown.
            currentCooldown = 0;
            // Integer Random.Range excludes its upper bound, so the animator parameter gets 1, 2
            // or 3.
            int randomAnim = Random.Range(1, 4);
            pm.photonView.RPC("SetAnimInteger", PhotonTargets.All, "Melee_R_Randomizer", randomAnim);
            pm.photonView.RPC("SetTrigger", PhotonTargets.All, "Melee_R");
            StartCoroutine(MeleeAttackSound());

            // Targets are gathered at cast time. Damage lands 0.2 s later in ApplyMeleeDamage,
            // wherever the target has moved by then.
            Collider[] hitColliders = Physics.OverlapSphere(human.position, 3.5f);
            foreach (var hit in hitColliders)
            {
                print(hit.name);
                if (hit.tag == "Player" && hit.GetComponent<PlayerStats>() != null)
                {
                    // Skips colliders whose PhotonView belongs to this client, which includes the
                    // caster's own body.
                    if (!hit.GetComponent<PhotonView>().isMine)
                    {
                        // The sphere returns any collider that touches it. This check keeps only
                        // players whose transform center lies within 3.5 units.
                        float dist = Vector3.Distance(hit.transform.position, human.position);

                        if (dist <= 3.5f)
                        {
                            // Stats are read at cast time. Example: agility 10 and strength 8 give
                            // 10 + 16 minus 4 to 6, so 20 to 22.
                            int damage = ps.agility + (ps.strength * 2) - Random.Range(4, 7);
                            StartCoroutine(ApplyMeleeDamage(hit, damage));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Started once per target. Two targets produce two damage RPCs and two FX RPCs, and with no
    /// target the FX never plays.
    /// </summary>
    private IEnumerator ApplyMeleeDamage(Collider hit, int damage)
    {
        yield return new WaitForSeconds(0.2f);

        // TakeDamage runs for the target's view on every client and receives the caster's view ID
        // as its second argument.
        hit.GetComponent<PhotonView>().RPC("TakeDamage", PhotonTargets.All, damage, pm.photonView.viewID);

        yield return new WaitForSeconds(0.4f);
        MeleeAttackFX();
    }

    private void MeleeAttackFX()
    {
        pm.photonView.RPC("rpc_MeleeAttackFX", PhotonTargets.All);
    }

    /// <summary>
    /// Sent whether or not anything was hit, so the swing sound also plays on a miss. DeadlyPoison
    /// and Rend reuse it.
    /// </summary>
    private IEnumerator MeleeAttackSound()
    {
        yield return new WaitForSeconds(0.3f);
        pm.photonView.RPC("rpc_MeleeAttackSound", PhotonTargets.All);
    }

    /// <summary>
    /// Uses the same targeting and timing as Melee, but the random term is added instead of
    /// subtracted.
    /// </summary>
    public void CriticalStrike()
    {
        if (!pm.canUseSkill || pm.stunned)
            return;

        if (cdSprite.fillAmount <= 0)
        {
            currentCooldown = 0;
            int randomAnim = Random.Range(1, 4);
            pm.photonView.RPC("SetAnimInteger", PhotonTargets.All, "Melee_R_Randomizer", randomAnim);
            pm.photonView.RPC("SetTrigger", PhotonTargets.All, "Melee_R");
            StartCoroutine(CriticalStrikeSound());

            Collider[] hitColliders = Physics.OverlapSphere(human.position, 3.5f);
            foreach (var hit in hitColliders)
            {
                if (hit.tag == "Player" && hit.GetComponent<PlayerStats>() != null)
                {
                    if (!hit.GetComponent<PhotonView>().isMine)
                    {
                        float dist = Vector3.Distance(hit.transform.position, human.position);

                        if (dist <= 3.5f)
                        {
                            // Example: agility 10 and strength 8 give 26 plus 4 to 6, so 30 to 32,
                            // a range ten above Melee's with the same stats.
                            int damage = ps.agility + (ps.strength * 2) + Random.Range(4, 7);
                            StartCoroutine(ApplyCriticalDamage(hit, damage));
                        }
                    }
                }
            }
        }
    }

    private IEnumerator ApplyCriticalDamage(Collider hit, int damage)
    {
        yield return new WaitForSeconds(0.2f);

        hit.GetComponent<PhotonView>().RPC("TakeDamage", PhotonTargets.All, damage, pm.photonView.viewID);

        yield return new WaitForSeconds(0.4f);
        CriticalStrikeFX();
    }

    private void CriticalStrikeFX()
    {
        pm.photonView.RPC("rpc_CriticalAttackFX", PhotonTargets.All);
    }

    private IEnumerator CriticalStrikeSound()
    {
        yield return new WaitForSeconds(0.3f);
        pm.photonView.RPC("rpc_CriticalAttackSound", PhotonTargets.All);
    }

    /// <summary>
    /// Deals no damage. Each target in range is stunned for this slot's durationTime.
    /// </summary>
    public void CheapShot()
    {
        if (!pm.canUseSkill || pm.stunned)
            return;

        if (cdSprite.fillAmount <= 0)
        {
            currentCooldown = 0;
            pm.photonView.RPC("SetTrigger", PhotonTargets.All, "OffDagger_Melee");
            StartCoroutine(CheapShotSound());

            Collider[] hitColliders = Physics.OverlapSphere(human.position, 3.5f);
            foreach (var hit in hitColliders)
            {
                if (hit.tag == "Player" && hit.GetComponent<PlayerStats>() != null)
                {
                    if (!hit.GetComponent<PhotonView>().isMine)
                    {
                        float dist = Vector3.Distance(hit.transform.position, human.position);

                        if (dist <= 3.5f)
                        {
                            StartCoroutine(ApplyCheapShot(hit));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Also started by ThunderStrike. It reads sb.durationTime when it resumes, after the 0.2 s
    /// wait.
    /// </summary>
    private IEnumerator ApplyCheapShot(Collider hit)
    {
        yield return new WaitForSeconds(0.2f);
        hit.GetComponent<PhotonView>().RPC("Stunned", PhotonTargets.All, sb.durationTime);
        yield return new WaitForSeconds(0.25f);
        CheapShotFX();
    }

    private void CheapShotFX()
    {
        pm.photonView.RPC("rpc_CheapShotFX", PhotonTargets.All);
    }

    private IEnumerator CheapShotSound()
    {
        yield return new WaitForSeconds(0.15f);
        pm.photonView.RPC("rpc_CheapShotSound", PhotonTargets.All);
    }

    /// <summary>
    /// Adds 2 to move speed and relies on EndSprint to take the same 2 away. The two amounts must
    /// stay equal, or the speed drifts with each use.
    /// </summary>
    public void StartSprint()
    {
        if (!pm.canUseSkill || pm.stunned)
            return;
        if (cdSprite.fillAmount <= 0)
        {
            currentCooldown = 0;
            float timer = sb.durationTime;
            pm.GetComponent<AxisPlayerMove>().moveSpeed += 2;
            pm.photonView.RPC("rpc_SprintStart", PhotonTargets.All);
            // Overlapping sprints stack. Each adds 2, and each EndSprint later removes only its
            // own 2.
            StartCoroutine(EndSprint(timer));
        }
    }

    private IEnumerator EndSprint(float timer)
    {
        yield return new WaitForSeconds(timer);
        pm.GetComponent<AxisPlayerMove>().moveSpeed -= 2;
        pm.photonView.RPC("rpc_SprintEnd", PhotonTargets.All);
    }

    /// <summary>
    /// Applies poison over time instead of direct damage, using the melee targeting.
    /// </summary>
    public void DeadlyPoison()
    {
        if (!pm.canUseSkill || pm.stunned)
            return;

        if (cdSprite.fillAmount <= 0)
        {
            currentCooldown = 0;
            pm.photonView.RPC("SetTrigger", PhotonTargets.All, "OffDagger_Melee");
            StartCoroutine(MeleeAttackSound());

            Collider[] hitColliders = Physics.OverlapSphere(human.position, 3.5f);
            foreach (var hit in hitColliders)
            {
                if (hit.tag == "Player" && hit.GetComponent<PlayerStats>() != null)
                {
                    if (!hit.GetComponent<PhotonView>().isMine)
                    {
                        float dist = Vector3.Distance(hit.transform.position, human.position);

                        if (dist <= 3.5f)
                        {
                            // Adds intellect to the melee formula. Example: agility 10, strength 8
                            // and intellect 5 give 31 plus 4 to 6, so 35 to 37, sent with
                            // durationTime as the poison's length.
                            int damage = ps.agility + (ps.strength * 2) + ps.intellect + Random.Range(4, 7);
                            StartCoroutine(ApplyDeadlyPoison(hit, damage, sb.durationTime, pm.photonView.viewID));
                        }
                    }
                }
            }
        }
    }

    private IEnumerator ApplyDeadlyPoison(Collider hit, int damage, float timer, int viewID)
    {
        // Waits 0.6 s, longer than the 0.2 s used by direct hits, before the poison RPC goes out.
        yield return new WaitForSeconds(0.6f);
        hit.GetComponent<PhotonView>().RPC("Poisoned", PhotonTargets.All, damage, timer, pm.photonView.viewID);
    }

    #endregion

    #region //WIZARD
    public void Teleport()
    {
        if (!pm.canUseSkill || pm.stunned)
            return;
        if (cdSprite.fillAmount <= 0)
        {
            currentCooldown = 0;
            RaycastHit hit;
            // Probes along the facing object rather than the animator transform.
            // TransformDirection(Vector3.forward) is the same direction as the tf.forward used
            // below.
            Transform tf = pm.GetComponent<AxisPlayerMove>().myRotationObject;
            Vector3 fwd = tf.TransformDirection(Vector3.forward);
            // Draws the 7-unit probe in the editor's scene view only; it has no effect on the
            // result.
            Debug.DrawRay(tf.position, fwd * 7, Color.green);

            if (Physics.Raycast(tf.position, fwd, out hit, 7))
            {
                if(hit.transform.tag != "BuffContainer")
                {
                    float dist = hit.distance;
                    
                    // Keeps a 3-unit gap before the obstacle. Example: a wall at 5 units moves the
                    // player 2 units, while a wall at 2 units leaves the player in place.
                    if (dist >= 3)
                    {
                        nextTeleportPos = tf.position + tf.forward * (dist - 3);
                    }
                    else
                    {
                        nextTeleportPos = tf.position;
                    }
                }
                else
                {
                    // Objects tagged BuffContainer do not block the jump, so the full 7 units are
                    // used.
                    nextTeleportPos = tf.position + tf.forward * 7;
                }
            }
            else
            {
                nextTeleportPos = tf.position + tf.forward * 7;
            }
            // The destination is computed on this client and broadcast, so every client moves the
            // player to the same point.
            pm.photonView.RPC("rpc_Teleport", PhotonTargets.All, nextTeleportPos);
        }
    }

    /// <summary>
    /// If already aiming, this first undoes the aim and releases the lock. The cooldown was never
    /// reset, so the checks below usually pass and the aim is shown again at once.
    /// </summary>
    public void FrostboltStart()
    {
        if(isFrostBolt)
        {
            isCasting = false;
            pm.GetComponent<AxisPlayerMove>().isSpellCasting = false;
            isFrostBolt = false;
            pm.frostBoltArrow.SetActive(false);
            pm.canUseSkill = true;
        }

        // Checked before the lock is taken, so a spell that is cooling down never holds
        // canUseSkill.
        if (cdSprite.fillAmount > 0)
            return;

        if (!pm.canUseSkill || pm.stunned)
            return;
        
        // Takes the player-wide lock, which makes the canUseSkill guard of every other slot fail
        // until this aim ends.
        pm.canUseSkill = false;
        isCasting = true;
        isFrostBolt = true;
        pm.GetComponent<AxisPlayerMove>().isSpellCasting = true;
        pm.frostBoltArrow.SetActive(true);
    }

    public void FrostboltEnd()
    {
        // Ignores a release that had no matching successful Start.
        if (!isFrostBolt)
            return;

        // A stun during aiming cancels the spell without resetting the cooldown, so it stays
        // ready.
        if (pm.stunned)
        {
            isCasting = false;
            pm.GetComponent<AxisPlayerMove>().isSpellCasting = false;
            isFrostBolt = false;
            pm.frostBoltArrow.SetActive(false);
            pm.canUseSkill = true;
            return;
        }

        // If the sprite is not empty, nothing changes: the aim flag and the lock stay as they are
        // until the next Start or End.
        if (cdSprite.fillAmount <= 0)
        {
            currentCooldown = 0;

            isCasting = false;
            pm.GetComponent<AxisPlayerMove>().isSpellCasting = false;
            isFrostBolt = false;
            pm.frostBoltArrow.SetActive(false);
            // Frostbolt releases the lock before it sends its RPCs.
            Frostbolt();
        }
    }

    private void Frostbolt()
    {
        pm.canUseSkill = true;
        pm.photonView.RPC("SetTrigger", PhotonTargets.All, "RangedMain");
        StartCoroutine(PlayAnimation(0.1f));
        // Example: agility 6 and intellect 10 give 26 plus 0 to 2, so 26 to 28, sent with the
        // caster's view ID.
        pm.photonView.RPC("rpc_ThrowFrostbolt", PhotonTargets.All, ps.agility + ps.intellect * 2 + Random.Range(0, 3), pm.photonView.viewID);
    }

    /// <summary>
    /// Follows the same Start, cancel and End pattern as Frostbolt, with its own flag and arrow.
    /// </summary>
    public void IcelanceStart()
    {
        if (isIceLance)
        {
            isCasting = false;
            pm.GetComponent<AxisPlayerMove>().isSpellCasting = false;
            isIceLance = false;
            pm.iceLanceArrow.SetActive(false);
            pm.canUseSkill = true;
        }

        if (cdSprite.fillAmount > 0)
            return;

        if (!pm.canUseSkill || pm.stunned)
            return;

        pm.canUseSkill = false;
        isCasting = true;
        isIceLance = true;
        pm.GetComponent<AxisPlayerMove>().isSpellCasting = true;
        pm.iceLanceArrow.SetActive(true);
    }

    public void IcelanceEnd()
    {
        if (!isIceLance)
            return;

        if (pm.stunned)
        {
            isCasting = false;
            pm.GetComponent<AxisPlayerMove>().isSpellCasting = false;
            isIceLance = false;
            pm.iceLanceArrow.SetActive(false);
            pm.canUseSkill = true;
            return;
        }

        if (cdSprite.fillAmount <= 0)
        {
            currentCooldown = 0;

            isCasting = false;
            pm.GetComponent<AxisPlayerMove>().isSpellCasting = false;
            isIceLance = false;
            pm.iceLanceArrow.SetActive(false);
            Icelance();
        }
    }

    private void Icelance()
    {
        pm.canUseSkill = true;
        pm.photonView.RPC("SetTrigger", PhotonTargets.All, "RangedOff");
        StartCoroutine(PlayAnimation(0.1f));
        // Scales with intellect only. Example: intellect 10 gives 12 to 14.
        pm.photonView.RPC("rpc_ThrowIcelance", PhotonTargets.All, ps.intellect + Random.Range(2, 5), pm.photonView.viewID);
    }

    /// <summary>
    /// Follows the same Start, cancel and End pattern as Frostbolt, with its own flag and arrow.
    /// </summary>
    public void FireballStart()
    {
        if (isFireball)
        {
            isCasting = false;
            pm.GetComponent<AxisPlayerMove>().isSpellCasting = false;
            isFireball = false;
            pm.fireBallArrow.SetActive(false);
            pm.canUseSkill = true;
        }
        
        if (cdSprite.fillAmount > 0)
            return;

        if (!pm.canUseSkill || pm.stunned)
            return;
        
        pm.canUseSkill = false;
        isCasting = true;
        isFireball = true;
        pm.GetComponent<AxisPlayerMove>().isSpellCasting = true;
        pm.fireBallArrow.SetActive(true);
    }

    public void FireballEnd()
    {
        if (!isFireball)
            return;

        if (pm.stunned)
        {
            isCasting = false;
            pm.GetComponent<AxisPlayerMove>().isSpellCasting = false;
            isFireball = false;
            pm.fireBallArrow.SetActive(false);
            pm.canUseSkill = true;
            return;
        }

        if (cdSprite.fillAmount <= 0)
        {
            currentCooldown = 0;

            isCasting = false;
            pm.GetComponent<AxisPlayerMove>().isSpellCasting = false;
            isFireball = false;
            pm.fireBallArrow.SetActive(false);
            Fireball();
        }
    }

    private void Fireball()
    {
        pm.canUseSkill = true;
        pm.photonView.RPC("SetTrigger", PhotonTargets.All, "RangedMain");
        StartCoroutine(PlayAnimation(0.1f));
        // Uses the same formula as Frostbolt and Fireblast.
        pm.photonView.RPC("rpc_ThrowFireball", PhotonTargets.All, ps.agility + ps.intellect * 2 + Random.Range(0,3), pm.photonView.viewID);
    }

    /// <summary>
    /// Follows the same Start, cancel and End pattern as Frostbolt, with its own flag and arrow.
    /// </summary>
    public void FireblastStart()
    {
        if (isFireblast)
        {
            isCasting = false;
            pm.GetComponent<AxisPlayerMove>().isSpellCasting = false;
            isFireblast = false;
            pm.fireBlastArrow.SetActive(false);
            pm.canUseSkill = true;
        }
        
        if (cdSprite.fillAmount > 0)
            return;

        if (!pm.canUseSkill || pm.stunned)
            return;
        
        pm.canUseSkill = false;
        isCasting = true;
        isFireblast = true;
        pm.GetComponent<AxisPlayerMove>().isSpellCasting = true;
        pm.fireBlastArrow.SetActive(true);
    }

    public void FireblastEnd()
    {
        if (!isFireblast)
            return;

        if (pm.stunned)
        {
            isCasting = false;
            pm.GetComponent<AxisPlayerMove>().isSpellCasting = false;
            isFireblast = false;
            pm.fireBlastArrow.SetActive(false);
            pm.canUseSkill = true;
            return;
        }

        if (cdSprite.fillAmount <= 0)
        {
            currentCooldown = 0;

            isCasting = false;
            pm.GetComponent<AxisPlayerMove>().isSpellCasting = false;
            isFireblast = false;
            pm.fireBlastArrow.SetActive(false);
            Fireblast();
        }
    }

    private void Fireblast()
    {
        pm.canUseSkill = true;
        // Uses the off-hand ranged trigger, as Icelance and Thunderbolt do. Frostbolt and Fireball
        // use RangedMain.
        pm.photonView.RPC("SetTrigger", PhotonTargets.All, "RangedOff");
        StartCoroutine(PlayAnimation(0.1f));
        pm.photonView.RPC("rpc_ThrowFireblast", PhotonTargets.All, ps.agility + ps.intellect * 2 + Random.Range(0, 3), pm.photonView.viewID);
    }

    /// <summary>
    /// Follows the same Start, cancel and End pattern as Frostbolt, with its own flag and arrow.
    /// </summary>
    public void ThunderboltStart()
    {
        if (isThunderbolt)
        {
            isCasting = false;
            pm.GetComponent<AxisPlayerMove>().isSpellCasting = false;
            isThunderbolt = false;
            pm.thunderBoltArrow.SetActive(false);
            pm.canUseSkill = true;
        }
        
        if (cdSprite.fillAmount > 0)
            return;

        if (!pm.canUseSkill || pm.stunned)
            return;

        pm.canUseSkill = false;
        isCasting = true;
        isThunderbolt = true;
        pm.GetComponent<AxisPlayerMove>().isSpellCasting = true;
        pm.thunderBoltArrow.SetActive(true);
    }

    public void ThunderboltEnd()
    {
        if (!isThunderbolt)
            return;

        if (pm.stunned)
        {
            isCasting = false;
            pm.GetComponent<AxisPlayerMove>().isSpellCasting = false;
            isThunderbolt = false;
            pm.thunderBoltArrow.SetActive(false);
            pm.canUseSkill = true;
            return;
        }

        if (cdSprite.fillAmount <= 0)
        {
            currentCooldown = 0;

            isCasting = false;
            pm.GetComponent<AxisPlayerMove>().isSpellCasting = false;
            isThunderbolt = false;
            pm.thunderBoltArrow.SetActive(false);
            Thunderbolt();
        }
    }

    private void Thunderbolt()
    {
        pm.canUseSkill = true;
        pm.photonView.RPC("SetTrigger", PhotonTargets.All, "RangedOff");
        StartCoroutine(PlayAnimation(0.1f));
        // The only spell here that scales with strength instead of intellect. Example: agility 6
        // and strength 8 give 14 to 16.
        pm.photonView.RPC("rpc_ThrowThunderbolt", PhotonTargets.All, ps.agility + ps.strength + Random.Range(0, 3), pm.photonView.viewID);
    }

    /// <summary>
    /// Unlike aimed spells, novas do not take canUseSkill. They set isSpellCasting for the windup,
    /// and the Act coroutine clears it at the end.
    /// </summary>
    public void Frostnova()
    {
        if (!pm.canUseSkill || pm.stunned)
            return;

        if (cdSprite.fillAmount <= 0)
        {
            currentCooldown = 0;
            isCasting = true;
            pm.GetComponent<AxisPlayerMove>().isSpellCasting = true;
            // Holds isMeleeAttack for 0.2 s, shorter than the 0.5 s windup.
            StartCoroutine(PlayAnimation(0.2f));
            pm.photonView.RPC("SetTrigger", PhotonTargets.All, "Frostnova");
            StartCoroutine(FrostnovaAct());
        }
    }

    /// <summary>
    /// Targets are gathered after the delay, so the blast uses positions at the moment it fires,
    /// not when the button was pressed.
    /// </summary>
    private IEnumerator FrostnovaAct()
    {
        float slowTime = 3, stunTime = 2;
        yield return new WaitForSeconds(0.5f);
        pm.photonView.RPC("rpc_Frostnova", PhotonTargets.All);
        Collider[] hitColliders = Physics.OverlapSphere(human.position, 4);
        foreach (var hit in hitColliders)
        {
           // Filters on PlayerManager, while the melee skills filter on PlayerStats.
           if(hit.GetComponent<PlayerManager>() != null && hit.tag == "Player")
            {
                float dist = Vector3.Distance(hit.transform.position, human.position);
                if(dist <= 4 && !hit.GetComponent<PhotonView>().isMine)
                {
                    // Random.Range(-2,2) yields -2 to 1. Example: agility 6 and intellect 10 give
                    // 24 to 27. A stun of 2 s and a slow of 3 s follow.
                    hit.GetComponent<PhotonView>().RPC("TakeDamage", PhotonTargets.All, ps.agility + ps.intellect * 2 + Random.Range(-2,2), pm.photonView.viewID);
                    hit.GetComponent<PhotonView>().RPC("Stunned", PhotonTargets.All, stunTime);
                    hit.GetComponent<PhotonView>().RPC("Slowed", PhotonTargets.All, slowTime);
                }
            }
        }
        // Runs after the loop even when no one was hit, ending the cast state.
        isCasting = false;
        pm.GetComponent<AxisPlayerMove>().isSpellCasting = false;
    }

    public void Firenova()
    {
        if (!pm.canUseSkill || pm.stunned)
            return;

        if (cdSprite.fillAmount <= 0)
        {
            currentCooldown = 0;
            isCasting = true;
            pm.GetComponent<AxisPlayerMove>().isSpellCasting = true;
            StartCoroutine(PlayAnimation(0.2f));
            pm.photonView.RPC("SetTrigger", PhotonTargets.All, "Firenova");
            StartCoroutine(FirenovaAct());
        }
    }

    private IEnumerator FirenovaAct()
    {
        float burnTime = 3;
        yield return new WaitForSeconds(0.5f);
        pm.photonView.RPC("rpc_Firenova", PhotonTargets.All);
        Collider[] hitColliders = Physics.OverlapSphere(human.position, 4);
        foreach (var hit in hitColliders)
        {
            if (hit.GetComponent<PlayerManager>() != null && hit.tag == "Player")
            {
                float dist = Vector3.Distance(hit.transform.position, human.position);
                if (dist <= 4 && !hit.GetComponent<PhotonView>().isMine)
                {
                    int damage = ps.agility + ps.intellect * 2 + Random.Range(-2, 2);
                    hit.GetComponent<PhotonView>().RPC("TakeDamage", PhotonTargets.All, damage, pm.photonView.viewID);
                    // Integer division halves the damage and rounds down. Example: 25 damage gives
                    // 12 burn, sent with a fixed 3 s duration.
                    int burnDmg = damage / 2;
                    hit.GetComponent<PhotonView>().RPC("Burn", PhotonTargets.All, burnDmg, 3f, pm.photonView.viewID);
                }
            }
        }
        isCasting = false;
        pm.GetComponent<AxisPlayerMove>().isSpellCasting = false;
    }

    public void Thundernova()
    {
        if (!pm.canUseSkill || pm.stunned)
            return;

        if (cdSprite.fillAmount <= 0)
        {
            currentCooldown = 0;
            isCasting = true;
            pm.GetComponent<AxisPlayerMove>().isSpellCasting = true;
            StartCoroutine(PlayAnimation(0.2f));
            pm.photonView.RPC("SetTrigger", PhotonTargets.All, "Thundernova");
            StartCoroutine(ThundernovaAct());
        }
    }

    /// <summary>
    /// Has a longer 0.7 s windup and deals no damage; each target within 4 units gets only a 1 s
    /// stun.
    /// </summary>
    private IEnumerator ThundernovaAct()
    {
        float stunTime = 1f;
        yield return new WaitForSeconds(0.7f);
        pm.photonView.RPC("rpc_Thundernova", PhotonTargets.All);
        Collider[] hitColliders = Physics.OverlapSphere(human.position, 4);
        foreach (var hit in hitColliders)
        {
            if (hit.GetComponent<PlayerManager>() != null && hit.tag == "Player")
            {
                float dist = Vector3.Distance(hit.transform.position, human.position);
                if (dist <= 4 && !hit.GetComponent<PhotonView>().isMine)
                {
                    hit.GetComponent<PhotonView>().RPC("Stunned", PhotonTargets.All, stunTime);
                }
            }
        }
        isCasting = false;
        pm.GetComponent<AxisPlayerMove>().isSpellCasting = false;
    }

    #endregion



    #region //WARRIOR
    /// <summary>
    /// Applies a bleed over time instead of direct damage.
    /// </summary>
    public void Rend()
    {
        if (!pm.canUseSkill || pm.stunned)
            return;

        if (cdSprite.fillAmount <= 0)
        {
            currentCooldown = 0;
            pm.photonView.RPC("SetTrigger", PhotonTargets.All, "Rend");
            StartCoroutine(MeleeAttackSound());

            Collider[] hitColliders = Physics.OverlapSphere(human.position, 3.5f);
            foreach (var hit in hitColliders)
            {
                if (hit.tag == "Player" && hit.GetComponent<PlayerStats>() != null)
                {
                    if (!hit.GetComponent<PhotonView>().isMine)
                    {
                        float dist = Vector3.Distance(hit.transform.position, human.position);

                        if (dist <= 3.5f)
                        {
                            // Random.Range(1,3) is 1 or 2. Example: agility 10 and strength 8 give
                            // 24 or 25.
                            int damage = ps.agility + (ps.strength * 2) - Random.Range(1, 3);
                            StartCoroutine(ApplyRendBleed(hit, damage, sb.durationTime, pm.photonView.viewID));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Delivers the bleed 0.6 s after the cast, with this slot's durationTime as its length.
    /// </summary>
    private IEnumerator ApplyRendBleed(Collider hit, int damage, float timer, int viewID)
    {
        yield return new WaitForSeconds(0.6f);
        hit.GetComponent<PhotonView>().RPC("Bleeding", PhotonTargets.All, damage, timer, pm.photonView.viewID);
    }

    /// <summary>
    /// Uses the same structure as CheapShot, but sends a Hamstring RPC lasting durationTime instead
    /// of a stun.
    /// </summary>
    public void Hamstring()
    {
        if (!pm.canUseSkill || pm.stunned)
            return;

        if (cdSprite.fillAmount <= 0)
        {
            currentCooldown = 0;
            pm.photonView.RPC("SetTrigger", PhotonTargets.All, "Hamstring");
            StartCoroutine(HamstringSound());

            Collider[] hitColliders = Physics.OverlapSphere(human.position, 3.5f);
            foreach (var hit in hitColliders)
            {
                if (hit.tag == "Player" && hit.GetComponent<PlayerStats>() != null)
                {
                    if (!hit.GetComponent<PhotonView>().isMine)
                    {
                        float dist = Vector3.Distance(hit.transform.position, human.position);

                        if (dist <= 3.5f)
                        {
                            StartCoroutine(ApplyHamstring(hit));
                        }
                    }
                }
            }
        }
    }

    private IEnumerator ApplyHamstring(Collider hit)
    {
        yield return new WaitForSeconds(0.2f);
        hit.GetComponent<PhotonView>().RPC("Hamstring", PhotonTargets.All, sb.durationTime);
        yield return new WaitForSeconds(0.25f);
        HamstringFX();
    }

    private void HamstringFX()
    {
        pm.photonView.RPC("rpc_HamstringFX", PhotonTargets.All);
    }

    private IEnumerator HamstringSound()
    {
        yield return new WaitForSeconds(0.15f);
        pm.photonView.RPC("rpc_HamstringSound", PhotonTargets.All);
    }

    /// <summary>
    /// Stats are changed directly on the local PlayerStats, not through an RPC; only the start and
    /// end cues are broadcast.
    /// </summary>
    public void StartEnrage()
    {
        if (!pm.canUseSkill || pm.stunned)
            return;

        if (cdSprite.fillAmount <= 0)
        {
            currentCooldown = 0;
            pm.photonView.RPC("SetTrigger", PhotonTargets.All, "Enrage");
            // Every damage formula reads ps at cast time, so skills cast before EndEnrage use the
            // stats as changed here.
            ps.AddStats(5, 5, 0, 5);
            pm.photonView.RPC("rpc_EnrageStart", PhotonTargets.All);
            StartCoroutine(EndEnrage(sb.durationTime));
        }
    }

    private IEnumerator EndEnrage(float timer)
    {
        yield return new WaitForSeconds(timer);
        // Must mirror the AddStats arguments exactly, or the stats stay changed after the enrage
        // ends.
        ps.RemoveStats(5, 5, 0, 5);
        pm.photonView.RPC("rpc_EnrageEnd", PhotonTargets.All);
    }
    #endregion

    #region //PALADIN

    /// <summary>
    /// Affects only the caster. Example: intellect 12 sends 62 to AddHealth on every client's copy
    /// of this player.
    /// </summary>
    public void HolyLight()
    {
        if (!pm.canUseSkill || pm.stunned)
            return;

        if (cdSprite.fillAmount <= 0)
        {
            currentCooldown = 0;
            pm.photonView.RPC("SetTrigger", PhotonTargets.All, "Holylight");
            pm.photonView.RPC("AddHealth", PhotonTargets.All, 50 + ps.intellect);
            pm.photonView.RPC("rpc_Holylight", PhotonTargets.All);
        }
    }

    /// <summary>
    /// Has no stunned check, so it works while stunned. It still needs canUseSkill, so it cannot
    /// fire while an aimed spell holds the lock. The effects are cleared locally before the cue is
    /// broadcast.
    /// </summary>
    public void Cleanse()
    {
        if (!pm.canUseSkill)
            return;

        if (cdSprite.fillAmount <= 0)
        {
            currentCooldown = 0;
            pm.photonView.RPC("SetTrigger", PhotonTargets.All, "Cleanse");
            pm.FinishStun();
            pm.FinishSlow();
            pm.FinishBurn();
            pm.FinishBleed();
            pm.FinishHamstring();
            pm.FinishPoison();
            pm.photonView.RPC("rpc_Cleanse", PhotonTargets.All);
        }
    }

    public void Battlecry()
    {
        if (!pm.canUseSkill || pm.stunned)
            return;

        if (cdSprite.fillAmount <= 0)
        {
            currentCooldown = 0;
            pm.photonView.RPC("SetTrigger", PhotonTargets.All, "Battlecry");
            pm.FinishStun();
            pm.FinishSlow();
            pm.FinishHamstring();
            // Update has not refreshed the sprite since currentCooldown was zeroed this frame, so
            // StartSprint passes its own check, zeroes the counter again, and sprints for this
            // slot's durationTime.
            StartSprint();
            pm.photonView.RPC("rpc_Battlecry", PhotonTargets.All);
        }
    }

    /// <summary>
    /// Combines the Rend trigger, the CheapShot sound and ApplyCheapShot's stun; it deals no
    /// damage.
    /// </summary>
    public void ThunderStrike()
    {
        if (!pm.canUseSkill || pm.stunned)
            return;

        if (cdSprite.fillAmount <= 0)
        {
            currentCooldown = 0;
            pm.photonView.RPC("SetTrigger", PhotonTargets.All, "Rend");
            StartCoroutine(CheapShotSound());

            Collider[] hitColliders = Physics.OverlapSphere(human.position, 3.5f);
            foreach (var hit in hitColliders)
            {
                if (hit.tag == "Player" && hit.GetComponent<PlayerStats>() != null)
                {
                    if (!hit.GetComponent<PhotonView>().isMine)
                    {
                        float dist = Vector3.Distance(hit.transform.position, human.position);

                        if (dist <= 3.5f)
                        {
                            StartCoroutine(ApplyCheapShot(hit));
                        }
                    }
                }
            }
        }
    }

    #endregion

    #region //DK
    /// <summary>
    /// Sends five pulses 0.3 s apart, hitting at 0, 0.3, 0.6, 0.9 and 1.2 s, and the stop RPC goes
    /// out after the last wait at 1.5 s. PlayAnimation keeps isMeleeAttack set until 2.5 s.
    /// </summary>
    private IEnumerator ApplyBladeStormDamage()
    {
        isCasting = true;
        pm.photonView.RPC("rpc_StartBladestorm", PhotonTargets.All);
        StartCoroutine(PlayAnimation(2.5f));

        for (int i = 0; i < 5; i++)
        {
            Collider[] hitColliders = Physics.OverlapSphere(human.position, 4);
            foreach (var hit in hitColliders)
            {
                if (hit.tag == "Player" && hit.GetComponent<PlayerStats>() != null)
                {
                    if (!hit.GetComponent<PhotonView>().isMine)
                    {
                        float dist = Vector3.Distance(hit.transform.position, human.position);

                        if (dist <= 4 && !hit.GetComponent<PhotonView>().isMine)
                        {
                            // Example: agility 10 and strength 8 give 26 minus 4 or 5, so 21 to 22
                            // per pulse, which a target in range can take up to five times.
                            int damage = ps.agility + ps.strength * 2 - Random.Range(4,6);
                            hit.GetComponent<PhotonView>().RPC("TakeDamage", PhotonTargets.All, damage, pm.photonView.viewID);
                        }
                    }
                }
            }
            yield return new WaitForSeconds(0.3f);
        }

        pm.photonView.RPC("rpc_StopBladestorm", PhotonTargets.All);
        isCasting = false;
    }

    /// <summary>
    /// Usable while stunned. It clears slow and hamstring, and calls FinishStun when stunned or
    /// FinishStunBladestorm otherwise, before the pulses start.
    /// </summary>
    public void Bladestorm()
    {
        if (!pm.canUseSkill)
            return;

        if (cdSprite.fillAmount <= 0)
        {
            currentCooldown = 0;
            pm.photonView.RPC("SetTrigger", PhotonTargets.All, "Bladestorm");
            pm.FinishSlow();

            if (pm.stunned)
            {
                pm.FinishStun();
            }
            else
            {
                pm.FinishStunBladestorm();
            }

            pm.FinishHamstring();

            StartCoroutine(ApplyBladeStormDamage());
        }
    }
    

    /// <summary>
    /// Each call clears the flag when its own timer ends, so with overlapping calls the first timer
    /// to finish clears it while the others are still running.
    /// </summary>
    private IEnumerator PlayAnimation(float animTime)
    {
        pm.GetComponent<AxisPlayerMove>().isMeleeAttack = true;
        yield return new WaitForSeconds(animTime);
        pm.GetComponent<AxisPlayerMove>().isMeleeAttack = false;
    }
    #endregion
}
