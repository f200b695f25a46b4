using System.Reflection;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// The stand-ins keep the scene in static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts with empty prefs and the prefs' keys.</summary>
public abstract class SceneTest
{
    protected SceneTest()
    {
        PlayerPrefs.DeleteAll();
        GameSettings.SetKeys();
    }
}

/// <summary>The example's scene, loaded as the program loads it, and the ways its callers drive it.</summary>
static class Game
{
    public static EquipmentManager em => GameObject.Find("_WorldManager").GetComponent<EquipmentManager>();
    public static WorldManager wm => em.GetComponent<WorldManager>();

    /// <summary>Joins a room, loads the scene and lets WorldManager spawn this client's player.</summary>
    public static PlayerManager Spawn(string scene = "Map", params string[] others)
    {
        Input.SetAxis("Horizontal", 0);
        Input.SetAxis("Vertical", 0);
        Advertisement.result = ShowResult.Failed;
        PhotonNetwork.HostRoom("Player1", others.Length > 0 ? others : new[] { "Player2" });
        MapScene.Load(scene);
        Host.Step();
        Host.Step();
        return em.myPlayer;
    }

    /// <summary>Player2's copy, the given distance in front, standing where its owner says it is.</summary>
    public static PlayerManager Enemy(PlayerManager me, float distance = 2)
    {
        Transform c = me.anim.transform;
        PlayerManager enemy = PhotonNetwork.InstantiateRemote(PhotonNetwork.playerList[1], "Player", c.position + c.forward * distance, c.rotation).GetComponent<PlayerManager>();
        PlayerStats ps = enemy.GetComponent<PlayerStats>();
        PhotonNetwork.ReceiveFromOwner(enemy.photonView, c.rotation, enemy.transform.position, false, ps.health, ps.maxHealth);
        Host.Step();
        return enemy;
    }

    /// <summary>The skill buttons set up as ItemDetectorManager sets them, with their cooldowns passed.</summary>
    public static Skill[] Buttons(PlayerManager me, params SkillDatabase.SkillBase.SkillType[] types)
    {
        Skill[] skills = new Skill[types.Length];
        float wait = 0;
        for (int i = 0; i < types.Length; i++)
        {
            skills[i] = me.skillButtons.transform.Find(types[i].ToString()).GetComponent<Skill>();
            skills[i].gameObject.SetActive(true);
            skills[i].SkillSetup(me.GetComponent<SkillDatabase>().GetSkill(types[i]));
            wait = System.Math.Max(wait, skills[i].sb.cooldownTime);
        }
        Host.Run(wait + 0.1f, 0.1f);
        return skills;
    }

    public static T Get<T>(object target, string field) =>
        (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);

    public static int Pref(string key) => EncryptedPlayerPrefs.GetInt(key);
}
