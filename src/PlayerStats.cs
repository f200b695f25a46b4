/*
 * Keeps a player's four attribute totals and health, loads starting attributes from encrypted
 * preferences in Awake, and applies them two seconds later on the owning client only. AddStats and
 * RemoveStats change the totals, push them to pm.em, rebuild maxHealth from stamina and then
 * refresh the health bar through pm.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerStats : MonoBehaviour
{
    public int strength;
    public int agility;
    public int stamina;
    public int intellect;
    public float health;
    public float maxHealth;
    public PlayerManager pm;
    
    /// <summary>
    /// Starting values read in Awake; they change nothing until AfterStartAdd passes them to
    /// AddStats.
    /// </summary>
    private int start_STR;
    private int start_AGI;
    private int start_STA;
    private int start_INT;


    void Awake()
    {
        GameSettings.SetKeys();
        start_STR = EncryptedPlayerPrefs.GetInt("master_STR");
        start_AGI = EncryptedPlayerPrefs.GetInt("master_AGI");
        start_STA = EncryptedPlayerPrefs.GetInt("master_STA");
        start_INT = EncryptedPlayerPrefs.GetInt("master_INT");

        health = 100;
        maxHealth = 100;

        pm = GetComponent<PlayerManager>();
        StartCoroutine(AfterStartAdd());
    }

    /// <summary>
    /// Started once from Awake. Because of the isMine check, remote copies of this player never
    /// apply the stored attributes here.
    /// </summary>
    IEnumerator AfterStartAdd()
    {
        yield return new WaitForSeconds(2);
        if (pm.photonView.isMine)
        {
            AddStats(start_STR, start_AGI, start_STA, start_INT);
        }
    }
    public void AddStats(int _strength, int _agility, int _stamina, int _intellect)
    {
        strength += _strength;
        agility += _agility;
        stamina += _stamina;
        intellect += _intellect;
        pm.em.SetTotalStats(ReturnStats());
        // Each stamina point adds 10 to a base of 100. Health rises only by the added stamina and
        // is then capped. With stamina 5 and health 100, adding 3 stamina gives maxHealth 180 and
        // health 130.
        maxHealth = 100 + (stamina * 10);
        health += (_stamina * 10);

        if (health > maxHealth) { health = maxHealth; }
        pm.HealthbarProcess();
    }

    public void RemoveStats(int _strength, int _agility, int _stamina, int _intellect)
    {
        print("Stamina " + stamina + " _Stamina " + _stamina);
        strength -= _strength;
        agility -= _agility;
        stamina -= _stamina;
        intellect -= _intellect;
        pm.em.SetTotalStats(ReturnStats());

        maxHealth = 100 + (stamina * 10);
        print("MaxHealth " + maxHealth + " Health " + health);
        // Removal never drops health below 1. At 40 health, removing 5 stamina would give -10, so
        // health is set to 1.
        if (health - (_stamina * 10) < 1) { health = 1; } else
        {
            health -= (_stamina * 10);
        }
        
        pm.HealthbarProcess();

    }

    /// <summary>
    /// Order is strength, agility, stamina, intellect, and a new array is built on each call.
    /// </summary>
    public int[] ReturnStats()
    {
        int[] returnStats = new int[4];
        returnStats[0] = strength;
        returnStats[1] = agility;
        returnStats[2] = stamina;
        returnStats[3] = intellect;

        return returnStats;
    }

}
