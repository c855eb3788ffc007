-- The perks: PerkFactory.addPerk(id, tags) makes the perk's blueprint through createPerk_<id>(perkStats): PerkInfo
-- says how it lives (Mode oneshot/timed/permanent, Duration in seconds, Unique, Notified, Icons, Phase), the other
-- groups are the stats it adds (add), multiplies (multiply), sets (replace) or rebases on the unit it is given to.
-- onPerkAttached_<id> / onPerkRemoved_<id> / doPerk_<id>(perk, targetRpgUnit, sourceRpgUnit) run when it is given,
-- taken away, and applied. A perk whose <Id>Script (a PerkScript) exists attaches that script to the character.

local kinds = { add = StatType.add, multiply = StatType.multiply, replace = StatType.replace, rebase = StatType.rebase }

-- perk(id, tags, info, stats): info = { mode =, duration =, unique =, notified =, icons =, phase = };
-- stats = { { "StatsTier0.maxHP", "add", 10 }, ... }
local function perk(id, tags, info, stats)
	_G["createPerk_" .. id] = function(perkStats)
		setStats(perkStats, "PerkInfo", { Mode = info.mode or "permanent", Duration = info.duration or 0,
			Unique = info.unique and 1 or 0, Notified = info.notified and 1 or 0, Icons = info.icons or "",
			Phase = info.phase or 0 })
		for _, s in ipairs(stats or {}) do
			local group, stat = s[1]:match("([^.]+)%.(.+)")
			perkStats:setStat(group, stat, s[3], kinds[s[2]])
		end
	end
	PerkFactory.addPerk(id, tags or "")
end

-- A perk that attaches a PerkScript while the character has it.
local function scriptPerk(id, script, tags, info, stats)
	_G["onPerkAttached_" .. id] = function(p, target, source) CharacterController.addPerkScript(script, target, source) end
	_G["onPerkRemoved_" .. id] = function(p, target, source) CharacterController.removePerkScript(script, target) end
	perk(id, tags, info, stats)
end

local timed = function(seconds) return { mode = "timed", duration = seconds, unique = true } end
local held = { mode = "permanent", unique = true }
local function powers(value)
	return { { "StatsTier1.combatPower", "add", value }, { "StatsTier1.tacticalPower", "add", value },
		{ "StatsTier1.magicPower", "add", value } }
end
local elements = { "true", "physical", "plant", "mineral", "air", "meat", "mud", "fire", "lava", "ice", "water",
	"energy", "magic", "laser", "japan", "science", "electronics", "poison", "slime", "oil" }

-- What the equipment gives while worn (its Fixed.perks).
perk("paperHat", "Equipment", {}, { { "StatsTier0.maxHP", "add", 10 } })
perk("cardboardArmor", "Equipment", {}, { { "StatsTier0.physicalArmor", "add", 10 } })
perk("potLid", "Equipment", {}, { { "StatsTier0.dodgeChance", "add", 50 } })
perk("luckyCharm", "Equipment", {}, { { "StatsTier0.critical", "add", 50 } })
perk("patchedJeans", "Equipment", {}, { { "StatsTier0.movementSpeed", "add", 10 } })

-- The classes the inventory screen tells apart (SCMInventory).
perk("class_warrior", "Class", held, { { "StatsTier1.combatPower", "add", 10 } })
perk("class_rogue", "Class", held, { { "StatsTier1.tacticalPower", "add", 10 } })
perk("class_wizard", "Class", held, { { "StatsTier1.magicPower", "add", 10 } })

-- The console's cheats: no damage (every damage type absorbed, true damage too); eat and walk on everything and
-- never be stunned; an aura that kills the enemies nearby.
local god = { { "Fixed.TrueDamageImmunity", "replace", 1 } }
for _, damage in ipairs({ "physical", "fire", "ice", "energy", "poison" }) do
	table.insert(god, { "StatsTier0." .. damage .. "Absorption", "replace", 100 })
end
perk("godmode", "Cheat", held, god)
local dog = { { "Fixed.stunResistance", "replace", 1000000 } }
for _, element in ipairs(elements) do
	table.insert(dog, { "Eating." .. element, "replace", 1 })
	table.insert(dog, { "WalkOn." .. element, "replace", 1 })
end
perk("dogmode", "Cheat", held, dog)
scriptPerk("killingField", "KillingField", "Cheat", held)

-- Marks a chest already opened (ForziereBehaviour); kept in the savegame.
perk("emptyChest", "Savegame", held)

-- Given by the super actions, which set the duration and the values (Perk.hijackStatFloatValue).
perk("flascioSuper", "Super", timed(5), { { "StatsTier0.dodgeChance", "add", 0 }, { "StatsTier0.movementSpeed", "replace", 100 } })
perk("yogurtSuper", "Super", timed(5), { { "StatsTier0.rainbowArmor", "add", 0 } })
scriptPerk("absorbingShield", "AbsorbingShield", "Super", timed(5), { { "StatsTier0.rainbowAbsorption", "replace", 0 } })
scriptPerk("shield", "Shield", "Super", timed(5), { { "StatsTier0.rainbowArmor", "add", 0 } })

-- Given and taken by the perk scripts.
perk("happy", "Buff", held, powers(0))
scriptPerk("bossHealthBuff", "BossHealthBuff", "Boss", held, { { "StatsTier0.maxHP", "multiply", 1 } })
perk("egoBoostHighMana_belief", "Belief", held, powers(10))
perk("egoBoostLowHp_belief", "Belief", held, powers(10))
perk("timedClassEgoBoost_belief", "Belief", timed(10), powers(10))
perk("elderlyPowerBoost", "Buff", timed(20), powers(20))
perk("onMissAccuracy_belief", "Belief", timed(5), { { "StatsTier0.accuracy", "add", 10 } })
perk("onHitReceivedArmor_belief", "Belief", timed(5), { { "StatsTier0.physicalArmor", "add", 20 } })
perk("onRecoveryArmor_belief", "Belief", timed(5), { { "StatsTier0.physicalArmor", "add", 20 } })
perk("onCriticalCdReduction_belief", "Belief", timed(5), { { "StatsTier0.cooldownReduction", "add", 100 } })
perk("onCriticalReceivedDodge_belief", "Belief", timed(5), { { "StatsTier0.dodgeChance", "add", 100 } })
perk("onDodgeDodge_belief", "Belief", timed(3), { { "StatsTier0.dodgeChance", "add", 50 } })
perk("onEatHealingBuff_belief", "Belief", timed(10), { { "StatsTier0.incomingHealing", "add", 50 } })
perk("onRecoveryManaRegen_belief", "Belief", timed(5), { { "StatsTier0.manaRegenPerMinute", "add", 0 } })
perk("shieldOnSpecial_belief", "Belief", timed(5), { { "StatsTier0.rainbowArmor", "add", 30 } })
perk("cometWaterWalking", "Belief", held, { { "WalkOn.water", "replace", 1 } })
perk("plutoniumLavaWalking", "Belief", held, { { "WalkOn.lava", "replace", 1 } })
perk("needAndGreedActive", "Buff", held, { { "StatsTier0.resourceDrop", "add", 100 } })

-- What eating gives (Eat.perks): a diet buff each; EatingDietEffect ends them all past two at once.
local diet = {
	eatingCulture = "StatsTier1.magicPower", eatingFibers = "StatsTier0.maxHP", eatingAir = "StatsTier0.movementSpeed",
	eatingSugar = "StatsTier0.maxMana", eatingProteins = "StatsTier1.combatPower", eatingVitamins = "StatsTier1.tacticalPower",
}
for id, stat in pairs(diet) do
	scriptPerk(id, "EatingDietEffect", "Diet", timed(60), { { stat, "add", 10 } })
end

-- The belief trees' leaves: a dot adds to the stats of every player (summed into one perk, BeliefTreeManager), the
-- others attach their Belief_<name>Script.
for stat, value in pairs({ maxHP = 5, maxMana = 5, critical = 10, dodgeChance = 10, accuracy = 2, physicalArmor = 2 }) do
	perk("beliefDot_" .. stat, "Belief", held, { { "StatsTier0." .. stat, "add", value } })
end
for stat, value in pairs({ combatPower = 2, tacticalPower = 2, magicPower = 2 }) do
	perk("beliefDot_" .. stat, "Belief", held, { { "StatsTier1." .. stat, "add", value } })
end

-- Every other perk script of the game is a perk of its name (first letter small: belief_ExtraLife -> Belief_ExtraLife).
local scripted = { "Belief_AccuracyOnMiss", "Belief_ArmorOnHitReceived", "Belief_ArmorOnRecovery", "Belief_CanBreakWalls",
	"Belief_CheatDeath", "Belief_ClassEgoBonusOnKill", "Belief_CooldownReductionOnCritical",
	"Belief_DodgeBoostOnCriticalReceived", "Belief_DodgeOnDodge", "Belief_EgoBoostOnHighMana", "Belief_EgoBoostOnLowHp",
	"Belief_ExplosiveFruit", "Belief_ExtraLife", "Belief_FreeFirstDispenserItem", "Belief_HealingBoostOnEat",
	"Belief_HealingExplosionOnDeath", "Belief_HealthOnSalami", "Belief_ManaOnKill", "Belief_ManaOnSalami",
	"Belief_ManaRegenOnRecovery", "Belief_PlutoniumWalkOnLava", "Belief_SeeComicbookThings", "Belief_SeeVideogameThings",
	"Belief_ShieldOnSpecial", "Belief_SupportMeteors", "Belief_TimedWalkOnWater", "BadDigestion", "ContagiousHappiness",
	"CosoboiMode", "DefinItalyNotEvil", "EgoBoostEffect", "ElderlyPower", "Enlightenment", "FireDripEffect",
	"FireSkullDeathExplosion", "FireStunExplosion", "Fishy", "Flasher", "FullOfCandy", "GreenSlimeDeathExplosion",
	"HpRegenEffect", "ManaRegenEffect", "MasterCook", "MudDripEffect", "NeedAndGreed", "OneUp", "Set_HighNoon",
	"SlimeDripEffect", "TomatoDeathExplosion", "VampireLife", "VampireMana", "AccuracyBoostEffect",
	"AllPowerBoostEffect", "ArmorBoostEffect", "CdReductionBoostEffect", "DodgeBoostEffect", "HealingBoostEffect",
	"LavaPriest", "LavaShield", "OnFire", "Poison", "Regeneration" }
for _, script in ipairs(scripted) do
	local id = script:sub(1, 1):lower() .. script:sub(2)
	if _G["createPerk_" .. id] == nil then scriptPerk(id, script, "Script", held) end
end

-- A potion's worth of healing at once.
function doPerk_healing(p, target, source) target:refillPooledStatToMax("currentHP") end
perk("healing", "Potion", { mode = "oneshot" })

-- An enemy that gets up from a stun by itself is enraged for a while (NPCController._unstun): it hits harder.
perk("enraged", "Npc", timed(5), { { "StatsTier0.enemyPower", "add", 5 } })
-- Standing in Coso's burning zone slows down.
perk("jellySlow", "Debuff", timed(1), { { "StatsTier0.movementSpeed", "add", -30 } })
