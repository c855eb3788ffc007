-- The scene editor's own units: LogicEngineDummy holds a scene logic (EditorGui.AddSceneLogic), GenericGU the unit
-- given to a static object ("Attach GameUnit"). (ScenePrefab, a saved prefab scene placed in a scene: units.lua.)
GameUnitFactory.addGameUnit("LogicEngineDummy", "LogicEngineDummy", "LogicEngineDummy")
GameUnitFactory.addGameUnit("GenericGU", "Editor/GenericGU", "GenericGU")
-- A scene logic is the logic saved with the scene: it takes the place of the unit's own.
GameUnitFactory.getBlueprint("LogicEngineDummy").overrideDefaultAi = true
