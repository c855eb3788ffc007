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

StatSheetManager.addStatSheet("PlayerMainArmors")
StatSheetManager.addStatSheet("PlayerMainAttacks")

-- What a defeated pawn drops (its Fixed.dropLootCategory): coins and dog cookies (LootSystem.rollResource).
function dropPreset_pawn(drop)
	DropPreset.addToPreset_Resource(drop, 1, 1)
end
