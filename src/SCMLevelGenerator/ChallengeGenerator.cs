/*
 * Builds a level's room tree as named courses and then populates their rooms with game units.
 * setGeneratorConfiguration must run first: it turns the level configuration into starting and
 * ending room sequences and into value ranges for main course length, subcourse count and
 * subcourse length. generate then lays out the main course from the origin, branches subcourses
 * off rooms already in the level, and spawns units in the rooms of each course. Room placement is
 * a recursive depth-first search in generateRoute that reserves space in the LevelRoot as it goes
 * and releases it when a branch cannot be completed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace SCMLevelGenerator
{
    public class ChallengeGenerator : LevelGenerator
    {
        public LevelConfData levelConfData;

        /// <summary>
        /// Ranges read by generate through get(); these defaults hold only until
        /// setGeneratorConfiguration replaces them.
        /// </summary>
        private RVI _courseLen = new RVI(10,10);

        private RVI _numberOfSubCouses = new RVI(0,0);       //number of subcourses of course
        private RVI _lenOfSubcourses = new RVI(0,0);         //number of rooms in subcourse

        /// <summary>
        /// Parse weighted room-type configuration entries into RoomType values; an entry that is
        /// not a RoomType name makes Enum.Parse throw.
        /// </summary>
        private static EvilWRandom<RoomType>.parseConfigElementDelegate c_roomTypeConversion = delegate (string elementString) {
                return (RoomType)System.Enum.Parse(typeof(RoomType), elementString);
            };
        private static EvilWRandom<RoomType>.parseConfigElementDelegate c_enemyRoomTypeConversion = delegate (string elementString) {
                return (RoomType)System.Enum.Parse(typeof(RoomType), elementString);
            };
        private static EvilWRandom<RoomType>.parseConfigElementDelegate c_npcRoomTypeConversion = delegate (string elementString) {
                return (RoomType)System.Enum.Parse(typeof(RoomType), elementString);
            };

        public int startingCP = 4;
        public int endingCP = 10;

        public int startingTP = 4;
        public int endingTP = 10;

        public ChallengeGenerator(LevelGeneratorBehaviour _generatorBehaviour) : base(_generatorBehaviour)
        {

        }

        /// <summary>
        /// Mutates the passed configuration: the comma-separated sequences become lists, and
        /// secondaryNumber and secondaryLen are written back where the levelinfo report reads them.
        /// For example roomsCount 20, secondaryComplexity 0.1 and secondaryLength 0.3 give 2
        /// subcourses, a mean subcourse length of 6 and a length range of 3 to 9.
        /// </summary>
        public void setGeneratorConfiguration(LevelConfData cnf)
        {
            levelConfData = cnf;

            cnf.mainEndingSequence = new List<string>();
            cnf.mainStartingSequence = new List<string>();

            // Split keeps empty entries, so an empty string or a trailing comma adds an empty room
            // name to the list.
            foreach (var part in cnf.endingSequence.Split(','))
            {
                cnf.mainEndingSequence.Add(part);
            }

            foreach (var part in cnf.startingSequence.Split(','))
            {
                cnf.mainStartingSequence.Add(part);
            }


            var mainCourseLen = levelConfData.roomsCount;

            var subcourseNumber = levelConfData.secondaryComplexity;

            RVI x = new RVI(mainCourseLen);
            setMainCourseLen(x);


            var meanLenOfSubcourse = mainCourseLen * levelConfData.secondaryLength;

            levelConfData.secondaryNumber = new RVI(Mathf.RoundToInt(mainCourseLen * subcourseNumber));
            levelConfData.secondaryLen = new RVI(Mathf.RoundToInt(meanLenOfSubcourse - meanLenOfSubcourse * 0.5f), Mathf.RoundToInt(meanLenOfSubcourse + meanLenOfSubcourse * 0.5f));

            setSubCourseNumber(levelConfData.secondaryNumber);
            setSubCourseLen(levelConfData.secondaryLen);

        }

        public void setMainCourseLen(RVI value) { _courseLen = value; }
        public void setSubCourseNumber(RVI value) { _numberOfSubCouses = value; }
        public void setSubCourseLen(RVI value) { _lenOfSubcourses = value; }

    
        public override void generate(MonoBehaviour mb, LevelRoot level)
        {
            // The seed is recorded before any random draw here so the levelinfo report can show
            // it.
            level.lastSeed = Random.seed;
            
            RVI courseLen = _courseLen;

            int mainCourseRoomCount = courseLen.get();


            EvilWRandom<RoomType> roomTypeW = new EvilWRandom<RoomType>();
            roomTypeW.parseConfigurationString(levelConfData.mainCourseRoomTypes, c_roomTypeConversion);

            // Fixed starting and ending rooms are added to the random count: 10 rooms with 2
            // starting and 1 ending entry give 13, passed as both score and maxScore so
            // generateRoute can index the sequences by depth.
            int mainCourseTotalLength = mainCourseRoomCount + levelConfData.mainEndingSequence.Count + levelConfData.mainStartingSequence.Count;
            RoomTreeNode courseRoot = generateRoute(level, null, mainCourseTotalLength, mainCourseTotalLength, "Main", levelConfData.mainStartingSequence, levelConfData.mainEndingSequence, roomTypeW);

            RVI numberOfSubcourses = _numberOfSubCouses;
            int subcourseCount = numberOfSubcourses.get();

            EvilWRandom<RoomType> subCourseLastRoomTypeW = new EvilWRandom<RoomType>();
            subCourseLastRoomTypeW.parseConfigurationString(levelConfData.secondaryCourseLastRoom, c_enemyRoomTypeConversion);


            EvilWRandom<RoomType> subCourseRoomTypeW = new EvilWRandom<RoomType>();
            subCourseRoomTypeW.parseConfigurationString(levelConfData.secondaryCourseRoomTypes, c_roomTypeConversion);

            // Each subcourse branches from a room already in the level, ends with one type drawn
            // from the secondaryCourseLastRoom weights and has no starting sequence; a failed
            // route is not attached, so fewer subcourses than drawn may exist.
            for (int iter = 0; iter < subcourseCount; ++iter)
            {
                //build subcourses
                RoomTreeNode subRootRoom = level.getRandomRoom();

                var subcourseEnd = new List<string>();
                subcourseEnd.Add(subCourseLastRoomTypeW.extractElement().ToString());

                var subcourseStart = new List<string>();

                // One is added for the ending room, so the drawn length counts only ordinary
                // rooms.
                int subCourseLen = _lenOfSubcourses.get() + subcourseEnd.Count;

                RoomTreeNode subCourseRoot = generateRoute(level, subRootRoom, subCourseLen, subCourseLen, "Sub_" + iter, subcourseStart, subcourseEnd, subCourseRoomTypeW);
                if (subCourseRoot != null)
                {
                    subRootRoom.children.Add(subCourseRoot);
                }               
            }

            // Units are placed only after all routes exist, so each course registered in
            // level.courses, subcourses included, is filled.
            level.start = courseRoot;
            foreach (var course in level.courses)
            {
                fillCourseWithGU(level,course.Key, startingCP, endingCP, 1);
            }
        }

        /// <summary>
        /// Walks the course's rooms and, for each spawn point, asks the single or pack spawn
        /// behaviour which units to create for the level tier, then instantiates them at the room's
        /// starting position plus the spawn offset. A null node stops processing of the remaining
        /// rooms of that course.
        /// </summary>
        private void fillCourseWithGU(LevelRoot level,string courseName, int startOP, int endOP,  int averageOP)
        {
            foreach (RoomTreeNode node in level.courses[courseName])
            {
                if(node == null)
                {
                    UnityEngine.Debug.LogError("Node is null! this is bad! Course: "+ courseName);
                    break;
                }

                string signatureTag = levelConfData.signatureTagset;

                int tier = levelConfData.levelTier;
                int tierCpy = tier;

                string signatureTagCpy = signatureTag;


                int roomCP = UnityEngine.Mathf.FloorToInt(levelConfData.monstersPoints * node.room.enemyBoost);


                // Ordering by a fresh random key shuffles the spawn points of each room.
                foreach (GUSpawnMetadata enemy in node.availableGUSpawns.OrderBy(item => UnityEngine.Random.value))
                {
                    //do not put terminals mechanism on end of course!
                    if (node.isTerminalRoom && enemy.masterTag == MasterTag.doorMechanism) { continue; }

                    List<GUMetadata> spawnedMonsters = new List<GUMetadata>();
                    float enemySpawnCost = 1f;
                    bool gotATarget = false;

                    Vector3 accessoryPos = Vector3.zero;
                    List<Vector2> pointsOnCircle = new List<Vector2>();


                    // Both lookups fill spawnedMonsters and report success; pack spawns also get
                    // one point per unit from getPointsOnCirle with radius 1 and a whole-degree
                    // start angle from 0 to 359.
                    if (enemy.spawnType == GUSpawnMetadata.SpawnType.Single)
                    {
                        gotATarget = RoomSingleSpawnPointBehaviour.getSpanwedObjectID(enemy as GUSingleSpawnMetadata, tier, signatureTag, spawnedMonsters, out enemySpawnCost);
                    }
                    else
                    {
                        gotATarget = RoomPackSpawnPointBehaviour.getSpanwedObjectID(enemy as GUPackSpawnMetadata, tier, spawnedMonsters, out enemySpawnCost);
                        if (spawnedMonsters != null)
                        {
                            pointsOnCircle = UtilityMethods.getPointsOnCirle(spawnedMonsters.Count, 1, UnityEngine.Random.Range(0, 360));
                        }
                    }


                    // Spawn points that yield no target are skipped without creating anything.
                    if (gotATarget)
                    {
                        if(spawnedMonsters == null)
                        {
                            UnityEngine.Debug.LogError("Null object generated! " + signatureTag + " _" + tier);
                            continue;
                        }
                    }
                    else
                    {
                        continue;
                    }



                    for (var i = 0; i < spawnedMonsters.Count; i++)
                    {
                        // Pack offsets scale the circle point by a radius from minSpawnRadius to
                        // at least half a unit more, so spawnRadius 0.8 with minSpawnRadius 1
                        // gives 1 to 1.5; the 2D point maps to X and Z. Single spawns keep a zero
                        // offset.
                        if (enemy.spawnType == GUSpawnMetadata.SpawnType.Pack)
                        {
                            var radius = UnityEngine.Random.Range(GUPackSpawnMetadata.minSpawnRadius, UnityEngine.Mathf.Max(GUPackSpawnMetadata.minSpawnRadius + 0.5f, (enemy as GUPackSpawnMetadata).spawnRadius));
                            var internalPosition = pointsOnCircle[i] * radius;
                            accessoryPos = new Vector3(internalPosition.x, 0, internalPosition.y);

                        }

                        Vector3 spawnPositionInSpace = node.startingPos + enemy.position + accessoryPos;
                        GameUnit enemyObject = ObjectController.create(spawnedMonsters[i], spawnPositionInSpace, null);
                        if (enemyObject == null)
                        {
                            UnityEngine.Debug.LogError("Cant create: " + spawnedMonsters[i].id);
                            continue;
                        }

                        // Rotation is about the Y axis only, in degrees taken from the spawn
                        // metadata.
                        enemyObject.connector.transform.Rotate(0f, enemy.rotation, 0f);

                        if (enemy.boss)
                        {
                            enemyObject.tag("bossEncounter");
                        }

                        // Created units are recorded on the node, where the levelinfo report
                        // counts them.
                        node.objInRoom.Add(enemyObject);

                    }


                }

            }
        }
        /// <summary>
        /// score is the number of rooms still to place including the one being created, and
        /// maxScore the route's full length, so maxScore - score is the depth. Returns the first
        /// node of the built chain, or null when the route could not be completed; with a null
        /// parent it instead creates the course's first room at the origin from
        /// startingSequence[0].
        /// </summary>
        public RoomTreeNode generateRoute(LevelRoot level, RoomTreeNode parent, int score, int maxScore, string courseName, List<string> startingSequence, List<string> endingSequence, EvilWRandom<RoomType> wRandRooms)
        {
            
            //build first room of the course
            if (parent == null)
            {

                // A leading underscore marks an exact room name; otherwise the entry is parsed as
                // a RoomType and a random room of that type is chosen.
                string roomTypeString = startingSequence[0];
                RoomMetadata matchingRoom = null;
                if (roomTypeString.StartsWith("_")) { //if exact path
                    roomTypeString = roomTypeString.Substring(1);
                    matchingRoom = getRoomByType(roomTypeString);
                }
                else
                {
                    matchingRoom = getRandomRoomByType((RoomType)System.Enum.Parse(typeof(RoomType), roomTypeString));
                }

                matchingRoom.isStartingRoom = true;

                RoomTreeNode node = new RoomTreeNode(matchingRoom, parent);
                node.setPosition(Vector3.zero);
                // Space is reserved before recursing so later rooms cannot take it; this start
                // node is pushed to the "Main" course only after the rest of the route has been
                // built.
                level.reservePlace(node, score);

                ///genrate next part of the course
                RoomTreeNode firstChild = generateRoute(level, node, score = score - 1, maxScore, courseName, startingSequence, endingSequence, wRandRooms);
                node.children.Add(firstChild);

                ///push course
                level.pushCourse("Main", node);

                return node;
            }

            // Every path through this loop body returns, so only one out-door of parent is used
            // per call; retries swap the room behind that same door, and the door stays marked
            // used.
            while (parent.haveFreeDoor(DoorType.doorOut))
            {
                DoorMetadata nextRoomDoor = parent.selectRandomFreeDoor(DoorType.doorOut, levelConfData.preferredDirection, levelConfData.preferredCoeficient);

                parent.useDoor(nextRoomDoor);

                //selecting next room
                RoomMetadata nextRoomMetadata = null;
                RoomTreeNode nextNode = null;
                DoorMetadata usedDoor = null;

                // One budget of 20 attempts covers room lookups and placement retries, including
                // retries after a failed deeper branch; once spent, the route fails.
                int tryNumber = 20;
                for (; tryNumber > 0;)
                {

                    for (; tryNumber > 0;)
                    {
                        --tryNumber;
                        RoomType nextRoomType = wRandRooms.extractElement();

                        string ruleString = string.Empty;
                        bool isRuleGenerated = false;



                        // Sequence rules override the weighted room type. With 2 ending entries,
                        // score 2 takes entry 0 and score 1, the last room, takes entry 1. The
                        // starting sequence is indexed by depth and, checked second, wins when
                        // both apply. Underscore entries are looked up by exact name, others
                        // parsed as a RoomType.
                        int endingSequenceIndex = (endingSequence.Count) - score;
                        if (endingSequenceIndex >= 0)
                        {
                            ruleString = endingSequence[endingSequenceIndex];
                            if (ruleString.StartsWith("_"))
                            {
                                ruleString = ruleString.Substring(1);
                            }
                            else
                            {
                                nextRoomType = (RoomType)System.Enum.Parse(typeof(RoomType), ruleString);
                                ruleString = string.Empty;
                            }

                            isRuleGenerated = true;
                        }

                        if (maxScore - score < startingSequence.Count)
                        {
                            ruleString = startingSequence[maxScore - score];
                            if (ruleString.StartsWith("_"))
                            {
                                ruleString = ruleString.Substring(1);
                            }
                            else
                            {
                                nextRoomType = (RoomType)System.Enum.Parse(typeof(RoomType), ruleString);
                                ruleString = string.Empty;
                            }
                            isRuleGenerated = true;
                        }

                        // Candidates are requested with an in-door facing back toward the chosen
                        // out-door.
                        if (ruleString == string.Empty)
                        {
                            nextRoomMetadata = getRandomRoomByType(nextRoomType, nextRoomDoor.getMatchingDirection(), DoorType.doorIn, parent.levelMetainfo, isRuleGenerated);
                        }
                        else
                        {
                            nextRoomMetadata = getRoomByType(ruleString, nextRoomDoor.getMatchingDirection(), DoorType.doorIn, parent.levelMetainfo, isRuleGenerated);
                        }


                        if (nextRoomMetadata != null) { break; }
                        if (tryNumber <= 0) { return null; }
                    }



                    nextNode = new RoomTreeNode(nextRoomMetadata, parent);
                    // A candidate without a matching free in-door ends the route at once instead
                    // of spending another attempt.
                    if (!nextNode.haveFreeDoor(nextRoomDoor.getMatchingDirection(), DoorType.doorIn))
                    {
                        return null;
                    }

                    usedDoor = nextNode.selectRandomFreeDoor(nextRoomDoor.getMatchingDirection(), DoorType.doorIn);
                    nextNode.setPosition(parent, nextRoomDoor, usedDoor);
                    nextNode.useDoor(usedDoor);

                    // If the position is not available, another room is tried while attempts
                    // remain.
                    if (!level.checkPlace(nextNode))
                    {
                        continue;
                    }

                    // Reserving and pushing before recursing lets deeper rooms see this space as
                    // taken; both are undone if the rest of the route fails.
                    level.reservePlace(nextNode, score);
                    level.pushCourse(courseName, nextNode);

                    ///end this route and place it on the map
                    if (score <= 1)
                    {                    
                        // At score 1 this is the route's last room, so it is linked and returned
                        // without recursing; the flag marks doors that belong to the main course.
                        nextNode.parent = parent;
                        parent.addActiveDoor(nextNode, nextRoomDoor, courseName == "Main");
                        return nextNode;
                    }

                    ///if this course have not yet ended, then keep going un untill it ending (decrementing score counter
                    RoomTreeNode nextRoomNode = null;
           
                    nextRoomNode = generateRoute(level, nextNode, score = score - 1, maxScore, courseName, startingSequence, endingSequence, wRandRooms);
                    if (nextRoomNode == null)
                    {
                        // A failed tail frees this room and drops it from the course, and ++score
                        // undoes the decrement made in the recursive call's argument before
                        // retrying.
                        level.freePlace(nextNode);
                        level.popCourse(courseName);
                        ++score;
                        continue;
                    }
                    // Children are linked only on success, so the tree holds completed routes
                    // only.
                    nextNode.children.Add(nextRoomNode);

                    nextNode.parent = parent;
                    parent.addActiveDoor(nextNode, nextRoomDoor, courseName == "Main");
                    return nextNode;
                }
                return null;
            }
            return null;
        }
    }
}
