/*
 * Plays a two-player match against the game's scripts and prints what Player1 sees. It hosts the
 * room, loads the map and runs it briefly, then brings in Player2's copy two units ahead. It then
 * fires every shown weapon skill until that copy dies or 2000 steps pass, crediting each hit back
 * through AddDamageStat. The kill, Player2's death, the game-over labels and the exit countdown
 * follow.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start: this client joins a room as Player1 with Player2, loads the map (WorldManager spawns
/// Player1), brings in Player2's copy in front and plays a short match, printing what Player1 sees.
/// </summary>
public static class Program
{
    public static void Main()
    {
        PhotonNetwork.HostRoom("Player1", "Player2");
        MapScene.Load();
        Host.Step();
        EquipmentManager em = GameObject.Find("_WorldManager").GetComponent<EquipmentManager>();
        WorldManager wm = em.GetComponent<WorldManager>();
        Host.Run(2.1f);
        PlayerManager me = em.myPlayer;
        Console.WriteLine($"{me.GetComponent<PhotonView>().owner.NickName} spawned. Health {em.lbl_Health.text}, " +
            string.Join(", ", em.lbl_Stats.Select(l => l.name + " " + l.text)));

        Transform character = me.anim.transform;
        // playerList[1] is Player2, since HostRoom lists this client first. The copy stands two
        // units along the character's forward direction.
        GameObject other = PhotonNetwork.InstantiateRemote(PhotonNetwork.playerList[1], "Player", character.position + character.forward * 2, character.rotation);
        PlayerManager enemy = other.GetComponent<PlayerManager>();
        PlayerStats enemyStats = other.GetComponent<PlayerStats>();
        // A remote view reads these values back in this order, so they must follow the order in
        // which the receiving script reads them.
        PhotonNetwork.ReceiveFromOwner(enemy.photonView, enemy.anim.transform.rotation, other.transform.position, false, enemyStats.health, enemyStats.maxHealth);
        Host.Step();
        Console.WriteLine($"{other.transform.Find("PlayerUI").Find("Name").GetComponent<UILabel>().text} appears ahead " +
            $"with {enemyStats.health}/{enemyStats.maxHealth} health");

        Skill[] skills = Enumerable.Range(0, me.skillButtons.transform.childCount).Select(i => me.skillButtons.transform.GetChild(i))
            .Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<Skill>()).ToArray();
        Console.WriteLine("Weapon skills: " + string.Join(", ", skills.Select(s => s.sb.skillType)));
        int shown = 0;
        for (int step = 0; step < 2000 && !enemy.isDead; step++)
        {
            // Each button's name is a SkillType name and also the name of the public Skill method
            // invoked for it.
            foreach (Skill skill in skills) typeof(Skill).GetMethod(skill.name).Invoke(skill, null);
            Host.Step();
            // shown counts the entries already printed, so each hit is reported once. The damage
            // sent is the text negated, so "-12" sends 12.
            for (; shown < enemy.hudText.entries.Count; shown++)
            {
                Console.WriteLine($"  hit {enemy.hudText.entries[shown].text}: Player2 health {enemyStats.health}/{enemyStats.maxHealth}");
                // Player2's own client counts each hit for Player1.
                me.photonView.RPC("AddDamageStat", PhotonTargets.All, me.photonView.viewID, -int.Parse(enemy.hudText.entries[shown].text));
            }
        }

        // Player2's own client saw it die, counts the kill for Player1 and tells the room.
        me.photonView.RPC("AddKillStat", PhotonTargets.All, me.photonView.viewID);
        // Removing Player2 leaves only this client in alivePlayers, which triggers Win.
        em.GetComponent<PhotonView>().RPC("SetMeDeath", PhotonTargets.All, enemy.photonView.viewID);
        Host.Run(3.1f);
        Console.WriteLine($"{wm.lbl_Result.text}  Rank {wm.lbl_Rank.text}  Kills {wm.lbl_Kills.text}  " +
            $"Highest damage {wm.lbl_HighestDamage.text}  Total damage {wm.lbl_TotalDamage.text}  Rewards {wm.lbl_Rewards.text}");
        string countdown = "";
        for (int step = 0; step < 400 && PhotonNetwork.inRoom; step++)
        {
            Host.Step();
            if (wm.lbl_ExittingText.text != countdown) Console.WriteLine(countdown = wm.lbl_ExittingText.text);
        }
        Console.WriteLine(PhotonNetwork.inRoom ? "Still in the room." : "Left the room.");
    }
}
