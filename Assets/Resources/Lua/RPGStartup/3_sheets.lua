-- The stat sheets the inventory screen fills (SCMInventory: StatSheetGui.fillStatSheet): createStatSheet_<type>(sheet)
-- names the groups and, in each, the stats it shows ("Group.stat"), their label and format (i, f, b or s).
function createStatSheet_PlayerMainArmors(sheet)
	StatSheet.setInfo(sheet, "Armors", "")
	StatSheet.setGroup(sheet, "armors", "Armors", "")
	for _, stat in ipairs({ "physicalArmor", "fireArmor", "iceArmor", "poisonArmor", "energyArmor", "rainbowArmor" }) do
		StatSheet.setStat(sheet, "armors", "StatsTier0." .. stat, "", "i")
	end
end

function createStatSheet_PlayerMainAttacks(sheet)
	StatSheet.setInfo(sheet, "Attacks", "")
	StatSheet.setGroup(sheet, "attacks", "Attacks", "")
	for _, stat in ipairs({ "StatsTier1.combatPower", "StatsTier1.tacticalPower", "StatsTier1.magicPower", "StatsTier0.skillPower" }) do
		StatSheet.setStat(sheet, "attacks", stat, "", "i")
	end
end

-- The inventory's stats page: its groups in the order of the page's panels (primary, armors, secondary), the stat
-- names those panels explain (SCMStatsTooltipPanel).
function createStatSheet_PlayerDeep3(sheet)
	StatSheet.setInfo(sheet, "Stats", "")
	local groups = {
		{ "primary", { "StatsTier0.maxHP", "StatsTier0.maxMana", "StatsTier1.combatPower", "StatsTier1.tacticalPower",
			"StatsTier1.magicPower", "StatsTier0.skillPower" } },
		{ "armors", { "StatsTier0.physicalArmor", "StatsTier0.fireArmor", "StatsTier0.iceArmor", "StatsTier0.poisonArmor",
			"StatsTier0.energyArmor", "StatsTier0.rainbowArmor" } },
		{ "secondary", { "StatsTier0.throwPower", "StatsTier0.throwRangeBonus", "StatsTier0.critical",
			"StatsTier0.dodgeChance", "StatsTier0.accuracy", "StatsTier0.crosshairPrecision", "StatsTier0.totalRecovery",
			"StatsTier0.detectHidden", "StatsTier0.resourceDrop", "StatsTier0.bodyDamage", "StatsTier0.aggroModifier",
			"StatsTier0.incomingHealing", "StatsTier0.brutality", "StatsTier0.movementSpeed", "StatsTier0.cooldownReduction",
			"StatsTier0.manaRegenPerMinute" } },
	}
	for _, group in ipairs(groups) do
		StatSheet.setGroup(sheet, group[1], group[1], "")
		for _, stat in ipairs(group[2]) do
			StatSheet.setStat(sheet, group[1], stat, "", "i")
		end
	end
end

StatSheetManager.addStatSheet("PlayerMainArmors")
StatSheetManager.addStatSheet("PlayerMainAttacks")
StatSheetManager.addStatSheet("PlayerDeep3")

-- What a defeated pawn drops (its Fixed.dropLootCategory; not named as a unit, which the console's spawn would
-- roll instead): coins and dog cookies (LootSystem.rollResource), and often something to eat (rolls
-- "count,chance|...", rarity of the "world" table).
function dropPreset_pawnLoot(drop)
	DropPreset.addToPreset_Resource(drop, 1, 1)
	DropPreset.addToPreset_Or(drop, "food", "0,50|1,50", "world")
end
