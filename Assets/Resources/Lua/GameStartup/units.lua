-- The game's unit blueprints, run at boot (LuaManager.executeGameStartupScripts).
-- GameUnitFactory.addGameUnit(id, prefab, rpgType): rpgType names the RPG startup's createStats_<rpgType>.
-- onSpawn_<id>(gameUnit) runs on every unit made from the blueprint: it gives the unit the tags the code asks for.

-- The starter characters (SelectPlayerGui2): one prefab, the look is the stat Fixed.characterPreset.
local characters = { "Coso", "Cosa", "Giancoso", "Annacosa" }
for _, name in ipairs(characters) do
	GameUnitFactory.addGameUnit(name, "Characters/Character", name)
	CharacterController.registerStartingEquipment(name, "woodenSword")
	_G["onSpawn_" .. name] = function(gu) gu:tag("friend") end
end

-- The inventory the players share (BelsalorGameplay.setupSharedInventory) and the placeholder of the player starts
-- (a placeholder unit whose Generics.ID is <code>PlayerStart<n>).
GameUnitFactory.addGameUnit("sharedInventory", "StaticObjects/SharedInventory", "sharedInventory")
GameUnitFactory.addGameUnit("placeholder", "StaticObjects/Placeholder", "placeholder")

-- The NPC kind that fights: an enemy pawn, listed for the level generators.
-- Its logic (StreamingAssets/AI/pawn.logic) waits while the level loads (SceneManager.resumeLogic starts it).
GameUnitFactory.addGameUnit("pawn", "Characters/Pawn", "pawn")
NPCController.registerToCategory("pawn", "pawns", 10)
-- in the tier 1 levels, and in the tier 0 ones (the daily challenge CH_DAY that the code adds)
for tier = 0, 1 do GameUnitCategorizer.register("pawn", "npc,pawns", 1, tier, 10) end
function onSpawn_pawn(gu)
	gu:tag("foe")
	if gu.connector then gu:setLogic("pawn", GamePlayManager.loading) end
end

-- The root of a scene placed in another (SceneManager.AddScenePrefab: the rooms of a generated level).
GameUnitFactory.addGameUnit("ScenePrefab", "StaticObjects/ScenePrefab", "ScenePrefab")

-- The way out of a level: its logic (AI/Rooms/exit.logic) ends the level when someone walks in.
GameUnitFactory.addGameUnit("exitTrigger", "StaticObjects/ExitTrigger", "exitTrigger")
function onSpawn_exitTrigger(gu)
	if gu.connector then gu:setLogic("Rooms/exit", GamePlayManager.loading) end
end

-- Coins and dog cookies in the denominations LootSystem drops (coin500000 ... coin1, dogCookie5000 ... dogCookie1):
-- one prefab each, the value set on spawn.
local function currency(prefix, prefab, largest)
	local value, step = largest, 5
	while value >= 1 do
		local id, amount = prefix .. value, value
		GameUnitFactory.addGameUnit(id, prefab, "currency")
		_G["onSpawn_" .. id] = function(gu)
			if gu.gameObject then gu.gameObject:GetComponent("MoneyBehaviour").currencyValue = amount end
		end
		value = math.floor(value / step)
		step = step == 5 and 2 or 5
	end
end
currency("coin", "Items/Coin", 500000)
currency("dogCookie", "Items/DogCookie", 5000)

-- One item of each kind the code tells apart: the six equipment slots (CharacterController.getEquipmentSlot) and
-- something to eat (EatableBehaviour). The equipment is also a loot table (Loot.addElement(table, weight, item)),
-- which the console's loot lists and rolls.
local equipment = {
	{ "woodenSword", "EquipmentItem" },
	{ "paperHat", "EquipmentHat" },
	{ "cardboardArmor", "EquipmentChest" },
	{ "potLid", "EquipmentOffhand" },
	{ "luckyCharm", "EquipmentTrinket" },
	{ "patchedJeans", "EquipmentPants" },
}
for _, item in ipairs(equipment) do
	local id, slotTag = item[1], item[2]
	GameUnitFactory.addGameUnit(id, "Items/Equipment", id)
	GameUnitCategorizer.register(id, "equipment", 1, 1, 10)
	_G["onSpawn_" .. id] = function(gu) gu:tag("Equipment") gu:tag(slotTag) end
	Loot.addElement("equipment", 1, id)
end

GameUnitFactory.addGameUnit("apple", "Items/Apple", "apple")
for tier = 0, 1 do GameUnitCategorizer.register("apple", "food,fruit", 1, tier, 5) end
function onSpawn_apple(gu) gu:tag("fruit") end
