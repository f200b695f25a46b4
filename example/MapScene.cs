/*
 * Builds the map's objects and the prefabs the game instantiates by name, setting each script's
 * fields as serialized data would. Load loads the scene and registers the Player and PlayerChest
 * templates. It then builds the world manager with its HUD and game-over labels, the compare
 * screen with its row template, and a gas trigger area. Set reaches private fields by name, and
 * Fill gives audio and particle fields that are still null a blank value.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The host's part: the map scene and the prefabs that the engine would load, built in code. Fields
/// are set as the engine's loader sets them, private [SerializeField] ones through reflection; art
/// is blank (sprites and clips named after what they stand for).
/// </summary>
public static class MapScene
{
    /// <summary>
    /// Items per slot. Item index i also picks row i of weaponSkills, so more than three items
    /// would overrun that table for main-hand weapons.
    /// </summary>
    const int SlotItems = 3;

    // Skills of the main-hand weapons, by item index.
    static readonly SkillDatabase.SkillBase.SkillType[,] weaponSkills =
    {
        { SkillDatabase.SkillBase.SkillType.Melee, SkillDatabase.SkillBase.SkillType.CriticalStrike },
        { SkillDatabase.SkillBase.SkillType.Frostbolt, SkillDatabase.SkillBase.SkillType.Fireblast },
        { SkillDatabase.SkillBase.SkillType.Rend, SkillDatabase.SkillBase.SkillType.None },
    };

    /// <summary>
    /// The Player prefab is registered before the world object is built, because WorldManager.Start
    /// instantiates "Player" by name and needs it in the registry.
    /// </summary>
    public static void Load(string sceneName = "Map")
    {
        SceneManager.LoadScene(sceneName);
        RegisterPlayer();
        GameObject chest = new GameObject("PlayerChest");
        chest.AddComponent<PhotonView>();
        chest.AddComponent<PlayerChest>();
        // Registered under the object's name, so "PlayerChest" is the name Instantiate must use.
        PhotonNetwork.RegisterPrefab(chest);

        GameObject world = new GameObject("_WorldManager");
        world.AddComponent<PhotonView>();
        // Both managers share one object: SetMeDeath finds the EquipmentManager through
        // GetComponent, and this object's PhotonView routes RPCs to WorldManager.
        EquipmentManager em = world.AddComponent<EquipmentManager>();
        WorldManager wm = world.AddComponent<WorldManager>();
        world.AddComponent<GasManager>();
        em.lbl_Health = Add<UILabel>(world, "Health");
        em.healthBar = Add<UISprite>(world, "HealthBar");
        // The order must stay strength, agility, stamina, intellect, since SetTotalStats writes
        // stats[i] into lbl_Stats[i].
        em.lbl_Stats = new[] { "STR", "AGI", "STA", "INT" }.Select(n => Add<UILabel>(world, n)).ToArray();
        // There is one icon per ItemType value, since SetItem indexes these arrays by slot type.
        // For example, MainHandWeapon is 9 and uses itemIcons[9].
        int types = Enum.GetValues(typeof(ItemBase.ItemType)).Length;
        em.itemIcons = Enumerable.Range(0, types).Select(t => Add<UISprite>(world, "Item" + t)).ToArray();
        em.skill1Icons = Enumerable.Range(0, types).Select(t => Add<UISprite>(world, "Skill1_" + t)).ToArray();
        em.skill2Icons = Enumerable.Range(0, types).Select(t => Add<UISprite>(world, "Skill2_" + t)).ToArray();
        wm.spawnPoint = Child(world, "SpawnPoint").transform;
        wm.gameOverScreen = Child(world, "GameOver", false);
        wm.gameOverClosingObjs = new[] { Child(world, "HUD") };
        // Each label is named like the WorldManager field it fills. Set finds the field by that
        // string, so any mismatch throws.
        foreach (string label in new[] { "lbl_Result", "lbl_Rank", "lbl_Kills", "lbl_HighestDamage", "lbl_TotalDamage", "lbl_Rewards", "lbl_ExittingText" })
            Set(wm, label, Add<UILabel>(wm.gameOverScreen, label));

        GameObject compare = new GameObject("CompareManager");
        CompareManager cm = compare.AddComponent<CompareManager>();
        cm.sd = Icons(compare.AddComponent<SkillDatabase>());
        cm.scroll = Child(compare, "Scroll");
        cm.grid = Add<UIGrid>(cm.scroll, "Grid");
        cm.compareScreen = Child(compare, "CompareScreen", false);
        cm.btn_compare = Child(compare, "btn_compare", false);
        cm.btn_dontCompare = Child(compare, "btn_dontCompare");
        cm.compareUI = Host.Prefab(new GameObject("CompareRow"));
        CompareItems row = cm.compareUI.AddComponent<CompareItems>();
        row.skillAtlas = cm.compareUI.AddComponent<UIAtlas>();
        // Fills only the icon_ and lbl_ fields: the eight UILabel fields get label children and
        // the six sprite fields get sprite children, each named after its field.
        foreach (FieldInfo f in typeof(CompareItems).GetFields().Where(f => f.Name.StartsWith("icon_") || f.Name.StartsWith("lbl_")))
            f.SetValue(row, f.FieldType == typeof(UILabel) ? Add<UILabel>(cm.compareUI, f.Name) : Add<UISprite>(cm.compareUI, f.Name));

        GameObject gas = new GameObject("Gas") { tag = "Gas" };
        gas.transform.position = new Vector3(60, 0, 0);
        SphereCollider gasArea = gas.AddComponent<SphereCollider>();
        gasArea.isTrigger = true;
        gasArea.radius = 10;
    }

    /// <summary>
    /// Builds the Player template. Scripts sit on the root; the Animator, item slots and aim arrows
    /// sit on the Character child; the HUD, camera, buttons and effects sit on other children.
    /// </summary>
    static void RegisterPlayer()
    {
        GameObject player = new GameObject("Player") { tag = "Player" };
        PhotonView view = player.AddComponent<PhotonView>();
        PlayerManager pm = player.AddComponent<PlayerManager>();
        PlayerStats ps = player.AddComponent<PlayerStats>();
        PlayerNetworking pn = player.AddComponent<PlayerNetworking>();
        PlayerVisualRPC visual = player.AddComponent<PlayerVisualRPC>();
        Icons(player.AddComponent<SkillDatabase>());
        AxisPlayerMove apm = player.AddComponent<AxisPlayerMove>();
        player.AddComponent<CharacterController>().enabled = false;
        player.AddComponent<SphereCollider>();
        apm.enabled = false;
        pm.photonView = view;

        // One Animator serves PlayerManager.anim, PlayerNetworking's anim and AxisPlayerMove.
        // AxisPlayerMove's Start reads PlayerManager.anim, and its rotation object is this
        // transform.
        GameObject character = Child(player, "Character");
        pm.anim = character.AddComponent<Animator>();
        apm.myRotationObject = character.transform;
        pn.character = character;
        Set(pn, "anim", pm.anim);
        Set(pn, "playerStats", ps);
        GameObject firePoint = Child(character, "SkillFirePoint");
        firePoint.transform.localPosition = new Vector3(0, 1, 1);
        Set(visual, "skillFirePoint", firePoint.transform);

        foreach (ItemBase.ItemType type in Enum.GetValues(typeof(ItemBase.ItemType)))
        {
            PlayerSlotManager slot = Add<PlayerSlotManager>(character, type + "Slot");
            slot.slotType = type;
            string n = type.ToString();
            // Derives the PlayerManager field name. Accessor maps to chestAddSlot; for any other
            // type the first letter is lowered and HandWeapon is shortened, so MainHandWeapon
            // gives mainWeaponSlot and Chest gives chestSlot.
            Set(pm, type == ItemBase.ItemType.Accessor ? "chestAddSlot" : char.ToLower(n[0]) + n.Substring(1).Replace("HandWeapon", "Weapon") + "Slot", slot);
            for (int i = 0; i < SlotItems; i++)
            {
                int t = (int)type;
                ItemBase item = Add<ItemBase>(slot.gameObject, type + "_" + i);
                item.gameObject.SetActive(false);
                item.icon = new Sprite { name = item.name };
                // The % operator binds before *, so for Arm (t = 1) and i = 2: strength is 2 + 2 +
                // 2 = 6, agility is 1 + 4 + 1 = 6, stamina is 1 + 2 = 3, and intellect is (1 + 4)
                // % 5 = 0.
                item.strength = 2 + i + t % 4 * 2;
                item.agility = 1 + 2 * i + t % 3;
                item.stamina = t % 4 + i;
                item.intellect = (t + 2 * i) % 5;
                // Only main-hand weapons get skills; other items keep the default None. Item 2
                // pairs Rend with None, so only one button shows for it.
                if (type == ItemBase.ItemType.MainHandWeapon)
                {
                    item.skill_1 = weaponSkills[i, 0];
                    item.skill_2 = weaponSkills[i, 1];
                }
                PlayerItem playerItem = item.gameObject.AddComponent<PlayerItem>();
                if (type == ItemBase.ItemType.Chest) playerItem.coupleItem = Child(character, "ChestCouple_" + i, false);
            }
        }

        GameObject camera = Child(player, "Main Camera", false);
        pm.bloodFX = camera.AddComponent<CameraFilterPack_Vision_Blood_Fast>();
        pm.skillButtons = Child(player, "SkillButtons", false);
        // Buttons exist for every type except None, and ItemDetectorManager.SetSkill matches them
        // by name, so a weapon's None skill matches no button.
        foreach (SkillDatabase.SkillBase.SkillType type in Enum.GetValues(typeof(SkillDatabase.SkillBase.SkillType)))
            if (type != SkillDatabase.SkillBase.SkillType.None)
            {
                Skill button = Add<Skill>(pm.skillButtons, type.ToString());
                button.cdSprite = Add<UISprite>(button.gameObject, "Cooldown");
                button.gameObject.SetActive(false);
            }
        GameObject detector = Child(player, "ItemDetector", false);
        pm.idm = detector.AddComponent<ItemDetectorManager>();
        pm.idm.pm = pm;
        GameObject playerUI = Child(player, "PlayerUI");
        pm.hudText = Add<HUDText>(player, "HUDText");
        Set(pn, "itemDetector", detector);
        Set(pn, "buttons", pm.skillButtons);
        Set(pn, "playerUI", playerUI);
        Set(pn, "playerName", Add<UILabel>(playerUI, "Name"));
        Set(pn, "tpHealthBar", Add<UISprite>(playerUI, "HealthBar").transform);
        foreach (string part in new[] { "minimap", "joystick" })
        {
            GameObject go = Child(player, part, false);
            Set(pm, part, go);
            Set(pn, part, go);
        }
        foreach (string arrow in new[] { "frostBoltArrow", "iceLanceArrow", "thunderBoltArrow", "fireBallArrow", "fireBlastArrow" })
            Set(pm, arrow, Child(character, arrow, false));

        Set(visual, "frostbolt", Projectile("Frostbolt", RangedSkillManager.SkillType.Slow));
        Set(visual, "icelance", Projectile("Icelance", RangedSkillManager.SkillType.None));
        Set(visual, "thunderbolt", Projectile("Thunderbolt", RangedSkillManager.SkillType.Stun));
        Set(visual, "fireball", Projectile("Fireball", RangedSkillManager.SkillType.Burn));
        Set(visual, "fireblast", Projectile("Fireblast", RangedSkillManager.SkillType.None));

        GameObject fx = Child(player, "FX");
        // Fill only touches fields that are still null, so nothing wired above is replaced. Blank
        // sources and particle systems go under the FX child.
        Fill(pm, fx);
        Fill(visual, fx);
        PhotonNetwork.RegisterPrefab(player);
    }

    /// <summary>
    /// Builds a trigger sphere of radius 1 with a disabled RangedSkillManager named after the
    /// object. Stun time 1 and slow time 3 are set whatever the type.
    /// </summary>
    static GameObject Projectile(string name, RangedSkillManager.SkillType type)
    {
        GameObject go = new GameObject(name);
        SphereCollider area = go.AddComponent<SphereCollider>();
        area.isTrigger = true;
        area.radius = 1;
        RangedSkillManager rs = go.AddComponent<RangedSkillManager>();
        rs.enabled = false;
        rs.skillType = type;
        rs.skillName = name;
        rs.stunTime = 1;
        rs.slowTime = 3;
        return Host.Prefab(go);
    }

    static SkillDatabase Icons(SkillDatabase sd)
    {
        foreach (SkillDatabase.SkillBase skill in sd.skills) skill.icon = new Sprite { name = skill.skillType.ToString() };
        return sd;
    }

    // Every sound and effect field still empty gets a blank source, clip or particle system.
    static void Fill(Component script, GameObject holder)
    {
        foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            // Value-type fields box to non-null, so only null references get filled.
            if (f.GetValue(script) != null) continue;
            // Only four field types are filled. An AudioClip[] gets two clips named after the
            // field plus 0 and 1, and a ParticleSystem[] gets one system.
            if (f.FieldType == typeof(AudioSource)) f.SetValue(script, Add<AudioSource>(holder, f.Name));
            else if (f.FieldType == typeof(AudioClip)) f.SetValue(script, new AudioClip { name = f.Name });
            else if (f.FieldType == typeof(AudioClip[])) f.SetValue(script, new[] { new AudioClip { name = f.Name + "0" }, new AudioClip { name = f.Name + "1" } });
            else if (f.FieldType == typeof(ParticleSystem[])) f.SetValue(script, new[] { Add<ParticleSystem>(holder, f.Name) });
        }
    }

    public static GameObject Child(GameObject parent, string name, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        go.SetActive(active);
        return go;
    }

    static T Add<T>(GameObject parent, string name) where T : Component, new() => Child(parent, name).AddComponent<T>();

    /// <summary>
    /// Looks the field up by exact name, public or not. A misspelt name makes GetField return null
    /// and SetValue throw NullReferenceException.
    /// </summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
}
