-- The RPG engine's unit types, run at boot after the game startup (LuaManager.executeRPGStartupScripts).
-- createStats_<type>(rpgUnit, stats) fills a new unit's stats (a StatsContainer: groups of stats) and inventory;
-- ruleStatCalculator<N>_<Generics.Type>(computed, object, rpgUnit) are the rules RPGUnit.calculateStats runs from N = 1,
-- rule N after the perks of tier N-1 (tier 0: every group but StatsTier1, StatsTier2, ...), until N has no rule.

-- Sets the stats of a group: numbers as values, text as strings.
function setStats(stats, group, list)
	for id, value in pairs(list) do
		if type(value) == "string" then
			StatsContainer.setStat(stats, group, id, value)
		else
			StatsContainer.setStatVal(stats, group, id, value)
		end
	end
end

-- What every fighter has: life and mana pools, capped by the max stats, regenerating by the second.
local function fighter(stats, life, tier0, tier1)
	StatsContainer.setStatValPool(stats, "Cumulative", "currentHP", life, 0, 1000000, "StatsTier0.maxHP")
	StatsContainer.setStatValPool(stats, "Cumulative", "currentMana", 0, 0, 1000000, "StatsTier0.maxMana")
	setStats(stats, "Cumulative_TIMEDMODIFIER", { currentHP = 0, currentMana = 0 })
	setStats(stats, "StatsTier0", {
		maxHP = life, maxMana = 100, manaRegenPerMinute = 0, movementSpeed = 100, liquidSpeedModifier = 0.5,
		encumbranceMultiplier = 0.7, accuracy = 20, critical = 50, dodgeChance = 0, crosshairPrecision = 100,
		throwPower = 100, throwRangeBonus = 0, bodyDamage = 5, incomingHealing = 100, aggroModifier = 100,
		brutality = 0, cooldownReduction = 0, detectHidden = 0, resourceDrop = 100, experienceGainModifier = 1,
		itemManaCostModifier = 1, superManaCostModifier = 1, physicalArmor = 0, fireArmor = 0, iceArmor = 0,
		poisonArmor = 0, energyArmor = 0, rainbowArmor = 0, rainbowAbsorption = 0, skillPower = 0, enemyPower = 0,
		stunResistance = 0
	})
	setStats(stats, "StatsTier0", tier0)
	setStats(stats, "StatsTier1", { combatPower = 10, tacticalPower = 10, magicPower = 10 })
	setStats(stats, "StatsTier1", tier1)
	setStats(stats, "Action", { DialogAllowed = 0, Interact = 0, Pickable = 0, Stackable = 0 })
	setStats(stats, "Effect", { spawnGfx = "", spawnSfx = "", deathGfx = "", deathSfx = "", preDeathGfx = "",
		preDeathSfx = "", deathReplaceDebris = "", deathTime = 1 })
end

-- A stunned fighter can be carried and thrown (ObjectController, ThrowBehaviour): how it flies and hits.
local function carried(stats)
	setStats(stats, "Fixed", { throwType = "Parabolic", dragType = "Heavy", impactPower = 10, impactType = "generic",
		impairment = "Slowed", ExplosionType = "None", element = "", killOnHit = 0, numberOfHits = 1, AreaOfEffect = 0,
		wallSlamDmgFactor = 1, onHitPerks = "" })
end

-- The starter characters: the look (Fixed.characterPreset) is the character's name; the slots of their equipment
-- are those of CharacterController.getEquipmentSlot: 0 hat, 1 item, 2 chest, 3 offhand, 4 and 6 trinkets, 5 pants.
local equipmentSlots = { "EquipmentHat", "EquipmentItem", "EquipmentChest", "EquipmentOffhand", "EquipmentTrinket",
	"EquipmentPants", "EquipmentTrinket" }

local function character(unit, stats, name, female, tier1)
	setStats(stats, "Generics", { Type = "Player", Name = name, Female = female, Flammable = 1, Icon = "" })
	setStats(stats, "Fixed", { characterPreset = name, Tier = 1, stunPower = 10, stunResistance = 0,
		stunRecoveryPerSecond = 1, TrueDamageImmunity = 0, dropLootCategory = "", aimRadius = 1 })
	fighter(stats, 100, { manaRegenPerMinute = 60 }, tier1)
	carried(stats)
	-- what a character eats with profit (DamageReceiver.isElementEatingHarmful: any other element hurts)
	setStats(stats, "Eating", { meat = 1, plant = 1 })
	RPGUnit.addInventoryContainer(unit, "Equipment", #equipmentSlots, "", "")
	for i, tag in ipairs(equipmentSlots) do
		RPGUnit.setInventorySlotTags(unit, "Equipment", i - 1, tag, "")
	end
	RPGUnit.addInventoryContainer(unit, "Belt", 3, "EquipmentItem", "")
end

function createStats_Coso(unit, stats) character(unit, stats, "Coso", 0, { combatPower = 15 }) end
function createStats_Cosa(unit, stats) character(unit, stats, "Cosa", 1, { magicPower = 15 }) end
function createStats_Giancoso(unit, stats) character(unit, stats, "Giancoso", 0, { tacticalPower = 15 }) end
function createStats_Annacosa(unit, stats) character(unit, stats, "Annacosa", 1, { combatPower = 12, magicPower = 12 }) end

-- The NPC that fights: an enemy pawn that charges and bites; stunned, a player can eat it.
function createStats_pawn(unit, stats)
	setStats(stats, "Generics", { Type = "Enemy", Name = "pawn", Female = 0, Flammable = 1, Icon = "" })
	setStats(stats, "Fixed", { characterPreset = "pawn", Tier = 1, aggroRange = 8, aggroResetTime = 5,
		aggroTargetHeat = 1, aimRadius = 1, expGranted = 10, showHealthBar = 1, stunPower = 10, stunResistance = 0,
		stunRecoveryPerSecond = 1, TrueDamageImmunity = 0, dropLootCategory = "pawnLoot", action = "MeleeBite",
		actionDamage = 10, actionCooldown = 1.5, actionStun = 10, actionHitTags = "OPPOSITE", actionSfx = "",
		actionGfx = "", actionAreaOfEffect = 0, actionPower = 1 })
	fighter(stats, 40, { enemyPower = 10 }, {})
	carried(stats)
	setStats(stats, "Eat", { feedingPoints = 15, element = "meat", perks = "" })
	RPGUnit.addInventoryContainer(unit, "Equipment", #equipmentSlots, "", "")
	RPGUnit.addInventoryContainer(unit, "Belt", 3, "EquipmentItem", "")
end

-- The inventory the players share: its "Default" container holds what they carry.
function createStats_sharedInventory(unit, stats)
	setStats(stats, "Generics", { Type = "Container", Name = "sharedInventory" })
	RPGUnit.addInventoryContainer(unit, "Default", 12, "", "")
end

-- The placeholder of the player starts and other marked spots: its Generics.ID names the spot.
function createStats_placeholder(unit, stats)
	setStats(stats, "Generics", { Type = "Marker", Name = "placeholder", ID = "" })
end

-- The root of a scene placed in another, and the way out of a level: their Generics.ID names them in the scene.
function createStats_ScenePrefab(unit, stats)
	setStats(stats, "Generics", { Type = "Marker", Name = "ScenePrefab", ID = "" })
end
function createStats_exitTrigger(unit, stats)
	setStats(stats, "Generics", { Type = "Marker", Name = "exitTrigger", ID = "" })
	setStats(stats, "Action", { DialogAllowed = 0, Interact = 0, Pickable = 0, Stackable = 0 })
end

-- Coins and dog cookies: picked on touch (MoneyBehaviour), their value set on spawn.
function createStats_currency(unit, stats)
	setStats(stats, "Generics", { Type = "Currency", Name = "currency" })
	setStats(stats, "Action", { Pickable = 0, Stackable = 0 })
end

-- What a picked object does when thrown (ThrowBehaviour, ObjectController).
local function throwable(stats, impactPower, impairment, impactType)
	setStats(stats, "Fixed", { throwType = "Parabolic", dragType = "Medium", impactPower = impactPower,
		impactType = impactType, impairment = impairment, ExplosionType = "None", element = "", killOnHit = 0,
		numberOfHits = 1, AreaOfEffect = 0, stunPower = 5, wallSlamDmgFactor = 1, onHitPerks = "" })
	setStats(stats, "Action", { Pickable = 1, Interact = 0, DialogAllowed = 0, Stackable = 0 })
end

-- The equipment: Info.Slot its slot, Fixed.perks what wearing it gives (EquipmentBehaviour.attachPerks),
-- Fixed.action the CharacterAction<action> of a held item.
local function equipment(unit, stats, name, slot, perks, fixed)
	setStats(stats, "Generics", { Type = "Item", Name = name, Icon = "Items/Icons/" .. name })
	setStats(stats, "Info", { Slot = slot, Name = name, Perks = perks, Stats = "", Prefix = "", Suffix = "", Trait = "" })
	throwable(stats, 10, "None", "generic")
	setStats(stats, "Fixed", { Tier = 1, rarity = 0, magicLevel = 0, shopPrice = 100, perks = perks, itemSet = "",
		action = "", mulCombat = 0, mulMagic = 0, mulTactical = 0, manaCost = 0 })
	setStats(stats, "Fixed", fixed)
end

function createStats_woodenSword(unit, stats)
	equipment(unit, stats, "woodenSword", "item", "", { action = "MeleeSwing", actionDamage = 10, actionCooldown = 0.5,
		actionStun = 10, actionHitTags = "OPPOSITE", actionAreaOfEffect = 0, actionPower = 1, actionSfx = "",
		actionGfx = "", mulCombat = 1, impactType = "slice", spawnBullet = "swordSwing", stopTime = 0.1, element = "",
		onHitPerks = "" })
end
function createStats_paperHat(unit, stats) equipment(unit, stats, "paperHat", "hat", "paperHat", {}) end
function createStats_cardboardArmor(unit, stats) equipment(unit, stats, "cardboardArmor", "chest", "cardboardArmor", {}) end
function createStats_potLid(unit, stats) equipment(unit, stats, "potLid", "offhand", "potLid", { impactType = "metalBlunt" }) end
function createStats_luckyCharm(unit, stats) equipment(unit, stats, "luckyCharm", "trinket", "luckyCharm", {}) end
function createStats_patchedJeans(unit, stats) equipment(unit, stats, "patchedJeans", "pants", "patchedJeans", {}) end

-- Something to eat: eating heals by Eat.feedingPoints; its element is checked against the eater's diet. Apples stack
-- in one inventory slot (Action.Stackable, up to Stacks.Stack Limit).
function createStats_apple(unit, stats)
	setStats(stats, "Generics", { Type = "Item", Name = "apple", Icon = "Items/Icons/apple" })
	throwable(stats, 5, "None", "generic")
	setStats(stats, "Action", { Stackable = 1 })
	setStats(stats, "Stacks", { ["Stack Size"] = 1, ["Stack Limit"] = 5 })
	setStats(stats, "Fixed", { Tier = 1, rarity = 0, shopPrice = 10 })
	setStats(stats, "Eat", { feedingPoints = 20, element = "plant", perks = "" })
end

-- The rules of the fighters. After tier 0: the regeneration by the second follows the per-minute stat. After tier 1
-- (the class powers' perks): a character's skill power, on which the super actions scale, is the sum of its powers.
function ruleStatCalculator1_Player(computed, object, unit)
	computed["Cumulative_TIMEDMODIFIER"]["currentMana"].asFloat = computed["StatsTier0"]["manaRegenPerMinute"].asFloat / 60
end
function ruleStatCalculator2_Player(computed, object, unit)
	local powers = computed["StatsTier1"]
	computed["StatsTier0"]["skillPower"].asFloat = powers["combatPower"].asFloat + powers["tacticalPower"].asFloat + powers["magicPower"].asFloat
end
ruleStatCalculator1_Enemy = ruleStatCalculator1_Player

-- The tiles' materials (TilesMaterialManager, the material of Tiles/TilesetsMetadata): the element a character
-- standing on it touches, the damage and perks it deals by the second. Rock is plain ground.
function createStats_Rock(unit, stats)
	setStats(stats, "Generics", { Type = "Material", Name = "Rock" })
	setStats(stats, "Material", { element = "", AppliedSfx = "", FloorDamage = 0, PerksToApply = "" })
end
