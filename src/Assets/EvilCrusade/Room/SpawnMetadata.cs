using UnityEngine;

// Metadaten für einen SpawnPoint, der eine oder mehrere Monster generiert
public class GUSingleSpawnMetadata : GUSpawnMetadata
{
    /// Metadaten für den SpawnPoint, der mit Mode definiert wird.
    /// Union; Intersection; Override
    public enum Mode { union, intersection, @override };
    /// Kategorien zum mit _categories definieren
    public string[] categories;
    /// Der mode
    public Mode mode;

    /// Der `GUSpawnMetadata`-Konstruktor für Einzelspawns. Er setzt den spawnType-Member auf `SpawnType.Single`.
    /// Parameter:
    /// `_position`: Die Position des SpawnPoints im Raum relativ zum Raumursprung
    /// `_rotation`: Die Rotation des SpawnPoints im Raum im Grad
    /// `_forceSpawn`: Unabhängig von Raumfülle und fehlgeschlagenem Spawning wird das Monstre gespawnt
    /// `_boss`: Verschiebt den RoomSpawn vom normalen RoomSpawn in den BossRoomSpawn
    /// `_spawnPercentage`: Die Chance in Prozent, mit der das Monster gespant wird
    /// `_categories`: Eine spezifische Kategoriedefinition, im Format "C1, C2, C3, etc"; Format-Fehler werden als leere Kategorie interpretiert.
    /// `_tierModifier`: Mindestens 0; Wird bei der Raumfüllung auf die Raumtier addiert.
    public GUSingleSpawnMetadata(Vector3 _position, float _rotation, Mode _mode,  bool _forceSpawn, bool _boss, float _spawnPercentage, string _categories, int _tierModifier)
    {
        spawnType = SpawnType.Single;
        position = _position;
        rotation = _rotation;
        tierModifier = _tierModifier;
        mode = _mode;


        // A null category string yields an empty categories array rather than an exception.
        if (_categories == null)
        {
            _categories = string.Empty;
        }

        // Splits only on commas, without trimming, and drops empty parts. "orc,,goblin" gives
        // ["orc", "goblin"], while "orc, goblin" gives ["orc", " goblin"] with the space kept.
        categories     = _categories.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
        // Must follow the split, because the master tag is derived from the final categories
        // array.
        masterTag      = GameUnitCategorizer.getMasterTag(categories);

        forceSpawn = _forceSpawn;
        boss = _boss;
        // Stored as given, in percent. loadMetadata defaults it to 100.
        spawnPercentage = _spawnPercentage;
    }
}

// Metadaten für einen SpawnPoint, der eine gesamte Horde generiert
public class GUPackSpawnMetadata : GUSpawnMetadata
{
    /// Die Größe der Spawn-Fläche
    public float spawnRadius;
    /// Der zufällig augewählte Presets
    public string packPreset;

    /// Der `GUSpawnMetadata`-Konstruktor für Packspawns. Er setzt den spawnType-Member auf `SpawnType.Pack`.
    /// Parameter:
    /// `_position`: Die Position des SpawnPoints im Raum relativ zum Raumursprung
    /// `_rotation`: Die Rotation des SpawnPoints im Raum im Grad
    /// `_spawnRadius`: Die Größe der Spawnfläche
    /// `_forceSpawn`: Unabhängig von Raumfülle und fehlgeschlagenem Spawning wird das Monstre gespawnt
    /// `_boss`: Verschiebt den RoomSpawn vom normalen RoomSpawn in den BossRoomSpawn
    /// `_spawnPercentage`: Die Chance in Prozent, die mit der das Monster gespawnt wird
    /// `_packPreset`: Eine Zusätzliche Datei mit Spawnerdefinierung
    /// `_tierModifier`: Mindestens 0; Wird bei der Raumfüllung auf die Raumtier addiert.
    public GUPackSpawnMetadata(Vector3 _position, float _rotation, float _spawnRadius, bool _forceSpawn, bool _boss, float _spawnPercentage, string _packPreset, int _tierModifier)
    {
        spawnType   = SpawnType.Pack;
        position    = _position;
        rotation    = _rotation;
        spawnRadius = _spawnRadius;
        tierModifier = _tierModifier;
        // May be null, since loadMetadata passes null when the key is missing.
        packPreset = _packPreset;

        // Intern wird bei Packspawns nur zwischen npc und anderen unterschieden
        masterTag = MasterTag.npc;

        forceSpawn = _forceSpawn;
        boss = _boss;
        spawnPercentage = _spawnPercentage;
    }
    /// <summary>
    /// Static and mutable, and shared by all packs. The constructor does not apply it, so
    /// spawnRadius is stored as passed.
    /// </summary>
    public static float minSpawnRadius = 0.5f;
}

// Metadaten für einen SpawnPoint, der ein Monner generiert
public class EnemySpawnMetadata
{
    /// Die Position des SpawnPoints im Raum relativ zum Raumursprung
    public Vector3 position;
    /// Die Rotation des SpawnPoints im Raum im Grad
    public float rotation;
    /// Unabhängig von Raumfülle und fehlgeschlagenem Spawning wird das Monstre gespawnt
    public bool forceSpawn;
    /// Eine spezifische Kategoriedefinition, im Format "C1, C2, C3, etc"; Format-Fehler werden als leere Kategorie interpretiert.
    public string[] categories;

    /// Der `EnemySpawnMetadata`-Konstruktor.
    /// Parameter:
    /// `_position`: Die Position des SpawnPoints im Raum relativ zum Raumursprung
    /// `_rotation`: Die Rotation des SpawnPoints im Raum im Grad
    /// `_forceSpawn`: Unabhängig von Raumfülle und fehlgeschlagenem Spawning wird das Monstre gespawnt
    /// `_categories`: Eine spezifische Kategoriedefinition, im Format "C1, C2, C3, etc"; Format-Fehler werden als leere Kategorie interpretiert.
    public EnemySpawnMetadata(Vector3 _position, float _rotation, bool _forceSpawn, string _categories)
    {
        position = _position;
        rotation = _rotation;
        // A null string gives an empty array. Categories are split on commas without trimming, as
        // in GUSingleSpawnMetadata.
        if (_categories == null)
        {
            _categories = string.Empty;
        }

        categories = _categories.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
        forceSpawn = _forceSpawn;
    }
}

// Metadaten für einen SpawnPoint, der einen Container oder ein Item generiert
public class TreasureSpawnMetadata
{
    /// Die Position des SpawnPoints im Raum relativ zum Raumursprung
    public Vector3 position;
    /// Die Rotation des SpawnPoints im Raum im Grad
    public float rotation;
    /// Unabhängig von Raumfülle und fehlgeschlagenem Spawning wird das Objekt gespawnt
    public bool forceSpawn;
    /// Eine spezifische Kategoriedefinition, im Format "C1, C2, C3, etc"; Format-Fehler werden als leere Kategorie interpretiert.
    public string[] categories;

    /// Der `TreasureSpawnMetadata`-Konstruktor.
    /// Parameter:
    /// `_position`: Die Position des SpawnPoints im Raum relativ zum Raumursprung
    /// `_rotation`: Die Rotation des SpawnPoints im Raum im Grad
    /// `_forceSpawn`: Unabhängig von Raumfülle und fehlgeschlagenem Spawning wird das Objekt gespawnt
    /// `_categories`: Eine spezifische Kategoriedefinition, im Format "C1, C2, C3, etc"; Format-Fehler werden als leere Kategorie interpretiert.
    public TreasureSpawnMetadata(Vector3 _position, float _rotation, bool _forceSpawn, string _categories)
    {
        position = _position;
        rotation = _rotation;
        // A null string gives an empty array. Categories are split on commas without trimming, as
        // in GUSingleSpawnMetadata.
        if (_categories == null)
        {
            _categories = string.Empty;
        }

        categories = _categories.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
        forceSpawn = _forceSpawn;
    }
}
