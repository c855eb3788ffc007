using System.Collections.Generic;

using UnityEngine;

// `LevelRoot`-Klasse dient der Referenz aller `RoomTreeNodes` bei der Level-Generierung.
// Am Anfang des Levels ist dies der Start-Node.
// Bei der zufallsbasierten Generierung dient dies zur Erstellung von Primzpfaden bzw. Nebenpfaden (optionale Räume sowie zu generierende Sackgassenpfade).
//
// `allRooms` und `allRoomsR` enthalten alle hinzugefügte `RoomTreeNodes`, die vom Level-Generator dem Level (d.h Level-Root-Pfad) hinzugefügt wurden
// `courses` entspricht einer Liste `RoomTreeNodes` der Primzpfade. `pushCourse()` fügt dem jeweiligem Primzpfad einen RoomTreeNode, `popCourse()` entfernt denn Letzten RoomTreeNode.
// `generateWith()` erstellt mittels des LevelGenerators mit Coroutinenhilfe ein vollständiges, spielbares Level.
public class LevelRoot
{
    /// Start-Node der FÖrderal-Generierung
    public RoomTreeNode start;
    /// End-Node des Level
    public RoomTreeNode end;
    /// Referenz zum letzten LevelGenerator 
    public LevelGenerator lastGenerator;
    /// Referenz in den letzten Seed
    public int lastSeed;

    /// Die Raumliste des Level, die als Sackgasse fungieren können
    public List<RoomTreeNode> allRooms = new List<RoomTreeNode>(); // for dead end
    /// Die gewichtete Raumliste des Level, die als Sackgasse fungieren können
    public EvilWRandom<RoomTreeNode> allRoomsR = new EvilWRandom<RoomTreeNode>();
    /// Das Dictionary aller Primepaths des Levels. Die Pfade werden über den DoorType im Index markiert. Je Primepath gibt es eine Raumliste
    public Dictionary<string, List<RoomTreeNode>> courses = new Dictionary<string, List<RoomTreeNode>>(); // primary paths

    public LevelRoot()
    {
    }

    /// Generiert den gesamten Level, indem die generiert-Methode des Generator startet.
    /// Parameter:
    /// `mb`: Der MonoBehaivour, der die Co-Routime enthält
    /// `generator`: Der LevelGenerator
    public void generateWith(MonoBehaviour mb, LevelGenerator generator)
    {
        // The generator is recorded even when generation is skipped, so lastGenerator can refer to
        // a generator that never ran for this level.
        lastGenerator = generator;
        // Generation runs only when there is no EditorGui instance or when it reports play mode.
        if (EditorGui.Self == null || EditorGui.Self.playMode())
        {
            lastGenerator.generate(mb, this);
        }
    }

    /// Gibt einen zufälligen, gewichteten Raum aus `allRoomsR` zurück.
    /// Rückgabewert:
    /// Der zufällig ausgesuchte Raum
    public RoomTreeNode getRandomRoom()
    {
        return allRoomsR.extractElement();
    }

    /// Entfernt den angegebenen Knoten aus den Räumlisten (allRooms, allRoomsR)
    /// Parameter:
    /// `nodeToRemove`: Der zu entfernende Knoten
    public void freePlace(RoomTreeNode nodeToRemove)
    {
        // Both lists are kept in step. A node that is not present is ignored by List.Remove
        // without an exception.
        allRooms.Remove(nodeToRemove);
        allRoomsR.removeElement(nodeToRemove);
    }

    /// Fügt dem Knoten zur Räumliste (allRooms, allRoomsR) mit der Gewichtung `weight` die Knoten `node` hinzu.
    /// Parameter:
    /// `node`: Der Knoten, das hinzugefügt werden soll
    /// `weight`: Die Wahrscheinlichkeitszuweisung über das Relative
    public void reservePlace(RoomTreeNode node, float weight)
    {
        // The Contains check keeps each node in allRooms and allRoomsR at most once. Calling again
        // with a different weight does not change the stored weight.
        if (!allRooms.Contains(node))
        {
            allRooms.Add(node);
            allRoomsR.addElement(node, weight, false);
        }
    }

    /// Überprüft, ob eine Verzahnung des übergebenen Raumknotens `node` mit allen Räumen in der `allRooms`-Liste stattfindet.
    /// Wenn eine Verzahnung (Überlagerung) festgestellt wird, dann ist der Test nicht bestanden (FALSE).
    /// Parameter:
    /// `node`: Der gegebenen Knoten
    ///
    /// Rückgabewert: TRUE; FALSE wenn verzahnt
    public bool checkPlace(RoomTreeNode node)
    {
        // Linear scan over every reserved room. An empty allRooms always passes, and a node that
        // is already reserved is also compared with itself.
        foreach (var n in allRooms)
        {
            if (node.boundings.Overlaps (n.boundings))
            {
            
                return false;
            }
        }

        return true;
    }

    /// Pusht den übergebenen Knoten in dem Primwarm, indem er zu `courses` hinzugefügt wird `courseName`
    /// Parameter:
    /// `courseName`: Der Primpath, der gepusht werden soll (= DoorType).
    /// `newNode`: Der Pfadknoten, der gepusht werden soll.
    public void pushCourse(string courseName, RoomTreeNode newNode)
    {
        // A course list is created on the first push under a new name.
        if (!courses.ContainsKey(courseName))
        {
            courses[courseName] = new List<RoomTreeNode>();
        }

        // updateSpawnCount and then resetSpawnCount run on every push, including repeated pushes
        // of the same node.
        courses[courseName].Add(newNode);

        // Anzahl von den generierten RoomGameUnits von spezifischen Typen inkrementieren
        newNode.levelMetainfo.updateSpawnCount();

        // Lösche zuvor gesetzte Raum-/Kategorieninformationen
        newNode.levelMetainfo.resetSpawnCount(newNode.room);
    }

    /// Poppt das letztem Element aus `courses[`courseName`]`-Liste.
    /// Parameter:
    /// `courseName`: Der Primpath, aus dem das Element `RoomTreeNode` aus der `courses`-Liste entfernt werden soll.
    public void popCourse(string courseName)
    {
        // Popping an unknown course does nothing.
        if (!courses.ContainsKey(courseName))
        {
            return;
        }

        // Precondition: the course must not be empty. On an empty list the index is -1 and
        // RemoveAt throws ArgumentOutOfRangeException.
        courses[courseName].RemoveAt(courses[courseName].Count - 1);
    }
}

/// Ein Integer-Wert, der entweder fest oder zufällig aus einem Bereich ist.
/// `get` gibt für `f` die `fix`-Konstante und anonsten einen zufälligen Integer-Wert zwischen `min` und `max` zurück.
public class RVI
{
    private int min;
    private int max;
    private int fix;
    private bool f;

    public RVI(int fixedValue)
    {
        fix = fixedValue;
        f = true;
    }

    public RVI(int minValue, int maxValue)
    {
        f = false;
        min = minValue;
        max = maxValue;
    }

    public static RVI V(int minValue, int maxValue)
    {
        return new RVI(minValue, maxValue);
    }

    public static RVI V(int fixedValue)
    {
        return new RVI(fixedValue);
    }

    /// `get` gibt für `f` die `fix`-Konstante und anonsten einen zufälligen Integer-Wert zwischen `min` und `max` zurück.
    public int get()
    {
        if (f)
        {
            return fix;
        }

        // UnityEngine.Random.Range with ints excludes max, so range(2,5) yields 2, 3 or 4. When
        // min equals max it returns min.
        return Random.Range(min, max);
    }

    public override string ToString()
    {
        if (f)
        {
            return "fixed(" + fix + ")";
        }
        else
        {
            return "range(" + min + "," + max + ")";
        }
    }

    /// Überladung des * - Operator für das Skalieren von `RVI`-Instanzen.
    /// Parameter:
    /// `c1`: Die `RVI`-Instanz, bei der auf die Membervariablen angewendet wird.
    /// `c2`: Der float-Faktor, mit dem jede Membervariable multipliziert und gerundet wird.
    public static RVI operator *(RVI c1, float c2)
    {
        if (c1.f)
        {
            // Mathf.RoundToInt rounds halves to even. For example, fixed(3)*1.5f gives 4.5, which
            // becomes 4, and range(3,7)*1.5f gives range(4,10).
            int fix = Mathf.RoundToInt(c1.fix * c2);
            return new RVI(fix);
        }
        else
        {
            int min = Mathf.RoundToInt(c1.min * c2);
            int max = Mathf.RoundToInt(c1.max * c2);
            return new RVI(min, max);
        }
    }

    /// Überladung des * - Operator für das Skalieren von `RVI`-Instanzen.
    /// Parameter:
    /// `c1`: Die `RVI`-Instanz, bei der auf die Membervariablen angewendet wird.
    /// `c2`: Der int-Faktor, mit dem jede Membervariable multipliziert wird.
    public static RVI operator *(RVI c1, int c2)
    {
        if (c1.f)
        {
            // No rounding happens here. Int products are unchecked by default, so very large
            // values wrap around.
            return new RVI(c1.fix * c2);
        }
        else
        {
            return new RVI(c1.min * c2, c1.max * c2);
        }
    }
}
