using System;
using UnityEngine;
using Xunit;

public class CombatTests
{
    [Fact]
    public void AttackSlashesAndTheDamagingBladeKillsAGnomeUnlessItDefends()
    {
        Play.Level();
        Animator anim = Play.Get<Animator>("Player");
        Transform blade = GameObject.FindGameObjectWithTag("MechBlade").transform;
        GnomeBehaviour gnome1 = Play.Get<GnomeBehaviour>("Gnome1"), gnome2 = Play.Get<GnomeBehaviour>("Gnome2");
        Transform weapon = gnome1.GetComponentInChildren<GnomeAttackHandler>().transform;
        Input.SetButton("Attack", true);
        Play.Frames(1);
        Assert.Equal(blade, blade.GetComponentInChildren<SlashTrail>().transform.parent);
        // Gnome1 touches the blade: harmless until the damaging curve is up.
        gnome1.transform.position = new Vector3(0.3f, 0, 1.2f);
        Play.Frames(2);
        Assert.False(gnome1.isDead);
        anim.SetFloat("damaging", 1);
        Play.Frames(2);
        Assert.True(gnome1.isDead);
        Assert.True(gnome1.GetComponentInChildren<BoxCollider>().enabled);
        Assert.Null(weapon.parent);
        // Gnome2, defending (its animation's blocking curve up), blocks the blade.
        Animator anim2 = gnome2.GetComponentInChildren<Animator>();
        anim2.SetState("defend", null);
        anim2.SetFloat("blocking", 1);
        gnome2.transform.position = new Vector3(0.3f, 0, 1.2f);
        Assert.Contains("Gnome2 plays shield_hit", Play.Printed(() => Play.Frames(2)));
        Assert.True(anim2.GetBool("hitblocked"));
        Assert.False(gnome2.isDead);
        // Gnome1's corpse fades from 10 s after its death and is gone 2 s later.
        Play.Frames(680);
        Assert.NotNull(Play.Find("Gnome1"));
        Play.Frames(60);
        Assert.Null(Play.Find("Gnome1"));
    }

    [Fact]
    public void AGnomeAttackWithTheDamagingCurveUpHurtsThePlayerOncePerAttack()
    {
        Play.Level();
        PlayerStats player = Play.Get<PlayerStats>("Player");
        Animator anim = Play.Get<Animator>("Gnome2");
        // Aggressive Gnome2 stops right in front of the player and attacks every 0.7 s.
        Play.Find("Gnome2").transform.position = new Vector3(0, 0, 1.2f);
        anim.SetState("fight", "attack");
        anim.SetFloat("damaging", 1);
        Assert.Contains("Speech plays gnome_grunt", Play.Printed(() => Play.Frames(30)));
        Assert.Equal(90, player.health);
        Assert.Equal("HealthOrb", Play.Find("DamageVisual(Clone)").transform.parent.name);
        Assert.Contains(GUI.lastFrame, c => c.text == "fadeOut" && c.color.r == 1 && c.color.g == 0 && c.color.a > 0);
        Play.Frames(30);
        Assert.Equal(80, player.health);
    }

    // Close in, a Smart gnome strikes and backs off and an Aggressive one stands and strikes; between
    // its fight distances an Aggressive one keeps running in; a Shooter strikes even from afar.
    [Theory]
    [InlineData(GnomeFightStyle.Smart, 1f, -1, true)]
    [InlineData(GnomeFightStyle.Aggressive, 1f, 0, true)]
    [InlineData(GnomeFightStyle.Aggressive, 2f, 1, false)]
    [InlineData(GnomeFightStyle.Shooter, 4f, 1, true)]
    public void AGnomeFightsASeenPlayerInItsStyle(GnomeFightStyle style, float distance, int direction, bool attacks)
    {
        Play.Level();
        GnomeAI ai = Play.Get<GnomeAI>("Gnome1");
        ai.fightStyle = style;
        ai.transform.position = new Vector3(0, 0, distance);
        Play.Frames(2);
        Assert.Equal(GnomeAIState.Fighting, ai.GetState());
        Assert.Equal(direction, Math.Sign(ai.GetComponent<GnomeBehaviour>().running));
        Assert.Equal(attacks, Play.Get<Animator>("Gnome1").GetBool("attacking"));
    }
}
