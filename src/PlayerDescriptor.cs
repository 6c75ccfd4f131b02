/*
 * Holds one player's loadout and roster for a run (ship, weapon, three ally lists, pickups and
 * battle size) and writes or reads it in a fixed binary order. Save and Load must stay
 * field-for-field in step, and maxCharactersInBattle is read only from saves at MAX_CHAR_SELECT or
 * later. Reset decides, from restart and easy mode, which lists carry over into a new attempt.
 */
using System;
using System.Collections.Generic;
using System.IO;


public class PlayerDescriptor
{
    public int pNum;

    public int maxCharactersInBattle;

    public ShipDescriptor.SHIP_TYPE selectedShip;
    public WeaponDescriptor.WEAPON_TYPE selectedWeapon;

    public List<AllyDescriptor.AType> initiallySelectedAllies;
    public List<AllyDescriptor.AType> currentAllies;
    public List<AllyDescriptor.AType> deadAllies;

    public List<PickupDescriptor.PICKUP_TYPE> selectedPickups;

    public PlayerDescriptor(int _pNum, ShipDescriptor.SHIP_TYPE _currentShipType)
    {
        pNum = _pNum;
        selectedShip = _currentShipType;
        UnityEngine.Debug.Log("Selecting ship " + selectedShip);

        initiallySelectedAllies = new List<AllyDescriptor.AType>();

        currentAllies = new List<AllyDescriptor.AType>();
        deadAllies = new List<AllyDescriptor.AType>();

        selectedPickups = new List<PickupDescriptor.PICKUP_TYPE>();

        // Runs after the lists exist because Reset clears them. With (false, false) it also sets
        // the ship's default weapon and a battle size of 2.
        Reset(false, false);
    }

    private void WriteAllyList(BinaryWriter writer, List<AllyDescriptor.AType> allies)
    {
        // Each list is written as a count followed by one int per ally, which is the shape
        // ReadAllyList expects.
        writer.Write(allies.Count);
        for (int i = 0; i < allies.Count; i++)
        {
            writer.Write((int)allies[i]);
        }
    }

    public void Save(BinaryWriter writer)
    {
        //Basic
        writer.Write(pNum);
        writer.Write((int)selectedShip);
        writer.Write((int)selectedWeapon);

        WriteAllyList(writer, initiallySelectedAllies);
        WriteAllyList(writer, currentAllies);
        WriteAllyList(writer, deadAllies);

        //Pickups
        writer.Write(selectedPickups.Count);
        for (int i = 0; i < selectedPickups.Count; i++)
        {
            // Pickups are written as uint, not int, and Load reads them back with ReadUInt32 to
            // match.
            writer.Write((uint)selectedPickups[i]);
        }
        writer.Write(maxCharactersInBattle);
    }

    private void ReadAllyList(BinaryReader reader, ref List<AllyDescriptor.AType> allies)
    {
        int amount = reader.ReadInt32();
        for (int i = 0; i < amount; i++)
        {
            // Entries are appended after anything the list already holds. Session loads into
            // freshly built descriptors, whose lists are empty.
            allies.Add((AllyDescriptor.AType)reader.ReadInt32());
        }
    }

    public void Load(BinaryReader reader, int saveVer)
    {
        //Basic
        pNum = reader.ReadInt32();

        selectedShip = (ShipDescriptor.SHIP_TYPE)reader.ReadInt32();
        selectedWeapon = (WeaponDescriptor.WEAPON_TYPE)reader.ReadInt32();

        ReadAllyList(reader, ref initiallySelectedAllies);
        ReadAllyList(reader, ref currentAllies);
        ReadAllyList(reader, ref deadAllies);

        //Pickups
        int pickupAmount = reader.ReadInt32();
        for (int i = 0; i < pickupAmount; i++)
        {
            selectedPickups.Add((PickupDescriptor.PICKUP_TYPE)reader.ReadUInt32());
        }

        // Saves older than MAX_CHAR_SELECT have no trailing field; 2 matches the default that Reset
        // gives.
        if (saveVer < Session.Version.MAX_CHAR_SELECT)
        {
            maxCharactersInBattle = 2;
        }
        else
        {
            maxCharactersInBattle = reader.ReadInt32();
        }
    }

    public void SelectShip(ShipDescriptor.SHIP_TYPE sType)
    {
        selectedShip = sType;
        if (sType == ShipDescriptor.SHIP_TYPE.BASIC)
        {
            selectedWeapon = WeaponDescriptor.WEAPON_TYPE.PLAYER_NORMAL;
        }
        else
        {
            // Every ship other than BASIC takes the default weapon from its GAME_SHIPS entry.
            selectedWeapon = ShipDescriptor.GAME_SHIPS[sType].defaultWeapon;
        }
    }

    public void SelectAlly(int index, AllyDescriptor.AType allyType)
    {
        // An existing slot is overwritten in both lists. Any index at or past the count appends
        // instead, so index 3 on an empty list lands at position 0.
        if (initiallySelectedAllies.Count > index)
        {
            initiallySelectedAllies[index] = allyType;
            currentAllies[index] = allyType;
        }
        else
        {
            initiallySelectedAllies.Add(allyType);
            currentAllies.Add(allyType);
        }

    }

    public void Reset(bool restart, bool easyMode)
    {
        SelectShip(selectedShip);
        // Pickups and deadAllies survive only a restart in easy mode; every other combination
        // clears them.
        if (!easyMode || !restart)
        {
            selectedPickups.Clear();
        }

        currentAllies.Clear();
        // A restart rebuilds the current roster from the starting picks, including any that died.
        // A fresh start drops the picks and restores the battle size of 2.
        if (restart)
        {
            for (int i = 0; i < initiallySelectedAllies.Count; i++)
            {
                currentAllies.Add(initiallySelectedAllies[i]);
            }
        }
        else
        {
            maxCharactersInBattle = 2;
            initiallySelectedAllies.Clear();
        }

        if (!easyMode || !restart)
        {
            deadAllies.Clear();
        }
    }

    public void ClearAllySelection()
    {
        initiallySelectedAllies.Clear();
        currentAllies.Clear();
    }
}
