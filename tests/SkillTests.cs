/*
 * Drives each class's skills through real button components in a live scene and checks their
 * effects on the caster and on a nearby enemy. Every test spawns a player, places an enemy in
 * reach, fetches Skill buttons in the order of the listed skill types, and indexes them by that
 * order. Game helpers set up the scene and read private fields. Host advances time so delayed
 * hits, effects and buff expiries can land before each assertion.
 */
using UnityEngine;
using Xunit;
using T = SkillDatabase.SkillBase.SkillType;

// The skills of each class in Skill.cs, used from their buttons on Player2 in reach.
public class SkillTests : SceneTest
{
    [Fact]
    public void Juggernaut_skills_hit_stun_sprint_and_poison()
    {
        PlayerManager me = Game.Spawn();
        PlayerManager enemy = Game.Enemy(me);
        PlayerStats ps = me.GetComponent<PlayerStats>(), eps = enemy.GetComponent<PlayerStats>();
        Skill[] s = Game.Buttons(me, T.Melee, T.CriticalStrike, T.CheapShot, T.Sprint, T.DeadlyPoison);
        // Damage ranges below are built from this base. For example, agility 10 and strength 20
        // give 50.
        int basic = ps.agility + ps.strength * 2;
        s[0].Melee();
        Host.Run(0.3f, 0.1f);
        // Health is read as the loss from 100. With a base of 50, the melee hit must take 44 to
        // 46.
        Assert.InRange(100 - eps.health, basic - 6, basic - 4);
        Assert.True(me.anim.GetBool("Melee_R"));
        s[1].CriticalStrike();
        Host.Run(0.3f, 0.1f);
        // The loss is cumulative from 100, so this range includes the melee hit. With a base of
        // 50, the total must be 98 to 102.
        Assert.InRange(100 - eps.health, 2 * basic - 2, 2 * basic + 2);
        s[2].CheapShot();
        Host.Run(0.3f, 0.1f);
        Assert.True(enemy.stunned);
        s[3].StartSprint();
        Assert.Equal(7, me.GetComponent<AxisPlayerMove>().moveSpeed);
        s[4].DeadlyPoison();
        Host.Run(0.7f, 0.1f);
        Assert.True(Game.Get<ParticleSystem[]>(enemy, "poisonFXS")[0].isPlaying);
        // The earlier runs already used part of the sprint, so running a full duration more is
        // enough for the speed to fall back.
        Host.Run(s[3].sb.durationTime, 0.1f);
        Assert.Equal(5, me.GetComponent<AxisPlayerMove>().moveSpeed);
    }

    [Fact]
    public void Wizard_skills_cast_bolts_novas_and_teleport()
    {
        PlayerManager me = Game.Spawn();
        PlayerManager enemy = Game.Enemy(me, 1.5f);
        PlayerStats ps = me.GetComponent<PlayerStats>(), eps = enemy.GetComponent<PlayerStats>();
        AxisPlayerMove apm = me.GetComponent<AxisPlayerMove>();
        Skill[] s = Game.Buttons(me, T.Frostbolt, T.Thundernova, T.Frostnova, T.Firenova, T.Teleport, T.Fireball);
        // Frostbolt is started and ended while a fireball is still aimed. The fireball arrow must
        // stay up and the frostbolt arrow never appears.
        s[5].FireballStart();
        s[0].FrostboltStart();
        s[0].FrostboltEnd();
        Assert.True(!me.canUseSkill && me.fireBallArrow.activeSelf && !me.frostBoltArrow.activeSelf);
        // A short stun lands before the fireball is released. FireballEnd must still clear
        // casting, the arrow and the skill lock.
        me.photonView.RPC("Stunned", PhotonTargets.All, 0.1f);
        s[5].FireballEnd();
        Assert.True(me.canUseSkill && !me.fireBallArrow.activeSelf && !apm.isSpellCasting);
        // This waits past the 0.1 s stun so the next frostbolt can start.
        Host.Run(0.2f, 0.1f);
        s[0].FrostboltStart();
        Assert.True(me.frostBoltArrow.activeSelf && apm.isSpellCasting && !me.canUseSkill);
        s[0].FrostboltEnd();
        Assert.True(me.canUseSkill && !me.frostBoltArrow.activeSelf && !apm.isSpellCasting);
        Host.Step();
        // The loss is at least agility plus twice intellect, with up to 2 more.
        Assert.InRange(100 - eps.health, ps.agility + ps.intellect * 2, ps.agility + ps.intellect * 2 + 2);
        Assert.True(enemy.slowed);
        // Health is saved here so the thundernova can be shown to stun without damage, and the
        // frostnova to do damage.
        float health = eps.health;
        s[1].Thundernova();
        Host.Run(0.8f, 0.1f);
        Assert.True(enemy.stunned && eps.health == health);
        s[2].Frostnova();
        Host.Run(0.6f, 0.1f);
        Assert.True(eps.health < health && !apm.isSpellCasting);
        s[3].Firenova();
        Host.Run(0.6f, 0.1f);
        Assert.True(enemy.burning);
        // The enemy's owner reports it at z 6, which gives the teleport a fixed target. Its
        // landing point is asserted exactly.
        PhotonNetwork.ReceiveFromOwner(enemy.photonView, Quaternion.identity, new Vector3(0, 0, 6), false, eps.health, eps.maxHealth);
        Host.Step(0.1f);
        s[4].Teleport();
        Assert.Equal(new Vector3(0, 0, 2.5f), me.transform.position);
    }

    [Fact]
    public void Warrior_skills_bleed_hamstring_and_enrage()
    {
        PlayerManager me = Game.Spawn();
        PlayerManager enemy = Game.Enemy(me);
        PlayerStats ps = me.GetComponent<PlayerStats>();
        Skill[] s = Game.Buttons(me, T.Rend, T.Hamstring, T.Enrage);
        int strength = ps.strength;
        s[0].Rend();
        Host.Run(0.7f, 0.1f);
        Assert.True(Game.Get<ParticleSystem[]>(enemy, "bleedFXS")[0].isPlaying);
        s[1].Hamstring();
        Host.Run(0.3f, 0.1f);
        Assert.True(enemy.slowed);
        s[2].StartEnrage();
        Assert.Equal(strength + 5, ps.strength);
        // The extra 0.2 s gives the buff time to expire, so strength returns to its saved value.
        Host.Run(s[2].sb.durationTime + 0.2f, 0.1f);
        Assert.Equal(strength, ps.strength);
    }

    [Fact]
    public void Paladin_skills_heal_cleanse_cry_and_strike()
    {
        PlayerManager me = Game.Spawn();
        PlayerManager enemy = Game.Enemy(me);
        PlayerStats ps = me.GetComponent<PlayerStats>();
        Skill[] s = Game.Buttons(me, T.HolyLight, T.Cleanse, T.Battlecry, T.ThunderStrike);
        // Damage is taken first so the heal has room. For example, with intellect 10, health 20
        // must become 80.
        me.photonView.RPC("TakeDamage", PhotonTargets.All, 80, 999999);
        float health = ps.health;
        s[0].HolyLight();
        Assert.Equal(health + 50 + ps.intellect, ps.health);
        me.photonView.RPC("Stunned", PhotonTargets.All, 5f);
        me.photonView.RPC("Burn", PhotonTargets.All, 30, 3f, 999999);
        // A stun and a burn are both applied before the cleanse, so it must clear both.
        s[1].Cleanse();
        Assert.False(me.stunned || me.burning);
        me.photonView.RPC("Slowed", PhotonTargets.All, 5f);
        s[2].Battlecry();
        Assert.False(me.slowed);
        Assert.Equal(7, me.GetComponent<AxisPlayerMove>().moveSpeed);
        s[3].ThunderStrike();
        Host.Run(0.3f, 0.1f);
        Assert.True(enemy.stunned);
    }

    [Fact]
    public void DK_bladestorm_breaks_a_stun_and_hits_five_times()
    {
        PlayerManager me = Game.Spawn();
        PlayerManager enemy = Game.Enemy(me);
        PlayerStats ps = me.GetComponent<PlayerStats>();
        Skill s = Game.Buttons(me, T.Bladestorm)[0];
        int basic = ps.agility + ps.strength * 2;
        // The stun comes before the bladestorm, so the skill must break it.
        me.photonView.RPC("Stunned", PhotonTargets.All, 5f);
        s.Bladestorm();
        Assert.False(me.stunned);
        Host.Run(2.2f, 0.1f);
        // Five hits must each land between basic-5 and basic-4. A base of 50 gives a total of 225
        // to 230.
        Assert.InRange(100 - enemy.GetComponent<PlayerStats>().health, 5 * (basic - 5), 5 * (basic - 4));
        // Once the storm is over, its sound must have stopped.
        Assert.False(Game.Get<AudioSource>(me.GetComponent<PlayerVisualRPC>(), "bladeStormSourceFX").isPlaying);
    }
}
