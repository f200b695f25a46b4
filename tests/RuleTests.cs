/*
 * Pushes the rules behind the jobs to their edges. Each test spawns a scene through Game.Spawn,
 * drives one guard with an RPC, a stat change or an ad result, and asserts that the guard held.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// The rules and branches that the jobs rest on.
public class RuleTests : SceneTest
{
    /// <summary>
    /// On the Starter map, damage never lands. Elsewhere, zero damage adds no HUD entry, and 150
    /// damage takes the remote enemy to 0 rather than below. A further hit on the dead copy changes
    /// nothing.
    /// </summary>
    [Fact]
    public void TakeDamage_ignores_the_starter_map_zero_damage_and_the_dead()
    {
        PlayerManager me = Game.Spawn("Starter");
        me.photonView.RPC("TakeDamage", PhotonTargets.All, 10, 999999);
        Assert.Equal(me.GetComponent<PlayerStats>().maxHealth, me.GetComponent<PlayerStats>().health);
        me = Game.Spawn();
        PlayerManager enemy = Game.Enemy(me);
        enemy.photonView.RPC("TakeDamage", PhotonTargets.All, 0, me.photonView.viewID);
        Assert.Empty(enemy.hudText.entries);
        enemy.photonView.RPC("TakeDamage", PhotonTargets.All, 150, me.photonView.viewID);
        enemy.photonView.RPC("TakeDamage", PhotonTargets.All, 10, me.photonView.viewID);
        Assert.Equal((true, 0f, 0, 0), (enemy.isDead, enemy.GetComponent<PlayerStats>().health, me.myKills, me.myTotalDamage));
        // A remote copy's owner sends the hit and kill stats; its death shows no result screen here and pays nothing.
        Assert.Equal(("", 0), (Game.wm.lbl_Result.text, Game.Pref("coins")));
        Assert.Null(GameObject.Find("PlayerChest"));
    }

    /// <summary>
    /// Removing 2 points of the third stat costs 20 health; from 15 that would give −5, so health
    /// is held at 1.
    /// </summary>
    [Fact]
    public void Removing_stats_never_leaves_less_than_one_health()
    {
        PlayerStats ps = Game.Spawn().GetComponent<PlayerStats>();
        ps.health = 15;
        ps.RemoveStats(0, 0, 2, 0);
        Assert.Equal(1, ps.health);
    }

    /// <summary>
    /// Found strength stays above the worn one, agility is made equal and intellect one lower,
    /// which gives green, white and red.
    /// </summary>
    [Fact]
    public void Compare_colours_higher_green_lower_red_and_equal_as_the_row_has_it()
    {
        PlayerManager me = Game.Spawn();
        CompareManager cm = GameObject.Find("CompareManager").GetComponent<CompareManager>();
        ItemBase found = me.mainWeaponSlot.transform.GetChild(1).GetComponent<ItemBase>();
        ItemBase equipped = me.mainWeaponSlot.transform.GetChild(0).GetComponent<ItemBase>();
        found.agility = equipped.agility;
        found.intellect = equipped.intellect - 1;
        cm.AddCompare(found, equipped);
        CompareItems row = cm.grid.transform.GetChild(0).GetComponent<CompareItems>();
        Assert.Equal(new[] { Color.green, Color.white, Color.red }, new[] { row.lbl_found_str, row.lbl_found_agi, row.lbl_found_int }.Select(l => l.color));
    }

    /// <summary>
    /// A second Melee 0.3 s after the first is refused, and so is one while stunned. Once the 1 s
    /// stun is over, Melee hits again.
    /// </summary>
    [Fact]
    public void Skill_is_refused_during_its_cooldown_and_while_stunned()
    {
        PlayerManager me = Game.Spawn();
        PlayerStats eps = Game.Enemy(me).GetComponent<PlayerStats>();
        Skill melee = Game.Buttons(me, SkillDatabase.SkillBase.SkillType.Melee)[0];
        melee.Melee();
        Host.Run(0.3f, 0.1f);
        float health = eps.health;
        melee.Melee();
        Host.Run(1, 0.1f);
        Assert.Equal(health, eps.health);
        me.photonView.RPC("Stunned", PhotonTargets.All, 1f);
        melee.Melee();
        Host.Run(0.3f, 0.1f);
        Assert.Equal(health, eps.health);
        Host.Run(1, 0.1f);
        melee.Melee();
        Host.Run(0.3f, 0.1f);
        Assert.True(eps.health < health);
    }

    /// <summary>
    /// Skipped and Failed results pay nothing, leave the rewards label at the old coins and log a
    /// warning and an error. With only the own player listed, the master role stays with it.
    /// </summary>
    [Fact]
    public void Reward_ad_pays_only_when_finished_and_a_lone_master_keeps_the_role()
    {
        PlayerManager me = Game.Spawn();
        Game.em.GetComponent<PhotonView>().RPC("SetMeDeath", PhotonTargets.All, Game.Enemy(me).photonView.viewID);
        PhotonNetwork.playerList = new[] { PhotonNetwork.player };
        int coins = Game.Pref("coins");
        foreach (ShowResult result in new[] { ShowResult.Skipped, ShowResult.Failed })
        {
            Advertisement.result = result;
            me.ShowCoinAd();
        }
        Assert.Equal(coins, Game.Pref("coins"));
        Assert.Equal(coins.ToString(), Game.wm.lbl_Rewards.text);
        Assert.Equal(new[] { "Warning: Video was skipped - Do NOT reward the player", "Error: Video failed to show" }, Debug.messages.TakeLast(2));
        Assert.Same(PhotonNetwork.player, PhotonNetwork.masterClient);
    }

    /// <summary>
    /// A weapon number with no item leaves the slot empty, shows no skill buttons and writes
    /// "null," as the backpack code.
    /// </summary>
    [Fact]
    public void Spawn_without_a_weapon_shows_no_skills_and_counts_no_cosmetics()
    {
        EncryptedPlayerPrefs.SetInt("weapon", 99999);
        PlayerManager me = Game.Spawn();
        Assert.Null(me.mainWeaponSlot.currentItem);
        Assert.Equal(0, Enumerable.Range(0, me.skillButtons.transform.childCount).Count(i => me.skillButtons.transform.GetChild(i).gameObject.activeSelf));
        Assert.Equal("null,", me.backpackDbCode);
    }

    /// <summary>
    /// The own fireball takes the enemy to 90. The enemy's fireball comes from a remote copy, so
    /// even with the own player moved onto it no damage lands. Both fireballs are gone after the
    /// second step.
    /// </summary>
    [Fact]
    public void Projectile_of_a_remote_copy_hits_nobody()
    {
        PlayerManager me = Game.Spawn();
        PlayerManager enemy = Game.Enemy(me, 1.5f);
        me.photonView.RPC("rpc_ThrowFireball", PhotonTargets.All, 10, me.photonView.viewID);
        enemy.photonView.RPC("rpc_ThrowFireball", PhotonTargets.All, 10, enemy.photonView.viewID);
        Host.Step();
        Assert.Equal(90, enemy.GetComponent<PlayerStats>().health);
        me.transform.position = GameObject.Find("Fireball").transform.position;
        Host.Step();
        Assert.Equal(me.GetComponent<PlayerStats>().maxHealth, me.GetComponent<PlayerStats>().health);
        Assert.Null(GameObject.Find("Fireball"));
    }
}
