using UnityEngine;
using System.Collections.Generic;

/// Metadaten eines Raumes
public class RoomMetadata
{

    // The zugehörgie Datei
    public string name;
    /// Die Breiter des Raumes in Einheiten von unitSize (`RoomBehaviour`)
    public int unitsWidth;
    /// Die Höhe des Raumes ind Einheiten von unitSize (`RoomBehaviour`)
    public int unitsHeight;
    /// Die Breite des Raumes
    public int width;
    /// Die Höhe des Raumes
    public int height;
    /// Die Raumtypdefinition
    public RoomType type;
    /// Arbiträre Raumtiererhöhung (Inkremente)
    public int tierBoost;
    /// Die Türen dieces Raumes
    public DoorMetadata[] doors;

    /// Die Monsterspawnpunkte dieses Raumes
    public GUSpawnMetadata[] gameUnitSpawns;
    /// Optional, das MiniMap-Asset des Räume
    public Minimap.AreaAsset minimapAsset;

    /// Optional, die Information ob ein Raum der Start-Raum ist
    public bool isStartingRoom;

    /// Standard-Boost für Gold und bessere Items
    public float treasureBoost = 1.0f;
    /// Standard-Boost für stärkere NPC
    public float enemyBoost = 1.0f;

    /// Arbiträre Zonenspawntagdefinitionen
    public string zoneSpawnTags = string.Empty;

    /// Alle Türen dieses Raumes sortiert nach Direction.
    public Dictionary<DoorDirection, DoorMetadataList> doorsByDirection = new Dictionary<DoorDirection, DoorMetadataList>();

    /// <summary>
    /// loadMetadata overwrites the default boosts and zoneSpawnTags, and sizes doors to 2 *
    /// unitsWidth + 2 * unitsHeight. It sets neither minimapAsset nor isStartingRoom.
    /// </summary>
    public RoomMetadata()
    {

    }
}
