-- The scene editor's own units: LogicEngineDummy holds a scene logic (EditorGui.AddSceneLogic), ScenePrefab a saved
-- prefab scene placed in a scene (SceneManager.AddScenePrefab), GenericGU the unit given to a static object
-- ("Attach GameUnit").
GameUnitFactory.addGameUnit("LogicEngineDummy", "LogicEngineDummy", "LogicEngineDummy")
GameUnitFactory.addGameUnit("ScenePrefab", "Editor/ScenePrefab", "ScenePrefab")
GameUnitFactory.addGameUnit("GenericGU", "Editor/GenericGU", "GenericGU")
-- A scene logic is the logic saved with the scene: it takes the place of the unit's own.
GameUnitFactory.getBlueprint("LogicEngineDummy").overrideDefaultAi = true
