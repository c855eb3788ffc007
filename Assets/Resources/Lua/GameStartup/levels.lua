-- The level groups, asked for by TORLETRALevels.initLevels (each gameplay runs it): setupLevels registers the groups,
-- then setupLevelGroup_<i>_<group>(group, i) fills level i of the group (a LevelConfData the code has made).
-- The code adds the Challenge group CH_DAY itself.
function setupLevels()
	-- TORLETRALevels.registerLevelGroup(type, group, numberOfLevels, unlockLevels, unlockBools, tier); tier -1 follows
	-- the profile's progress
	TORLETRALevels.registerLevelGroup("Challenge", "CH_VOLCANO", 2, "", "", 1)
	TORLETRALevels.registerLevelGroup("Arena", "AR_PLAYGROUND", 1, "", "", 1)
end

-- A generated Challenge level: the generator's scene draws a course of the tileset's rooms (StreamingAssets/Prefabs/
-- volcano_*.room): the start (type spawn), roomsCount normal rooms, the exit; no side courses.
local function challengeLevel(group, i, rooms)
	local level = TORLETRALevels.getLevelConfiguration(group, i)
	level.scene = "ChallengeGenerator"
	level.tileset = "volcano"
	level.startingSequence = "spawn"
	level.endingSequence = "exit"
	level.mainCourseRoomTypes = "normal:1"
	level.secondaryComplexity = 0
	level.signatureTagset = "volcano"
	level.ambientSettings = "volcano"
	level.roomsCount = rooms
	level.monstersPoints = 100 + 100 * i
end

function setupLevelGroup_0_CH_VOLCANO(group, i) challengeLevel(group, i, 4) end
function setupLevelGroup_1_CH_VOLCANO(group, i) challengeLevel(group, i, 6) end

-- The Arena level: a hand-made scene.
function setupLevelGroup_0_AR_PLAYGROUND(group, i)
	local level = TORLETRALevels.getLevelConfiguration(group, i)
	level.scene = "Arenas/Playground"
	level.tileset = "volcano"
	level.signatureTagset = "arena"
	level.ambientSettings = "arena"
end
