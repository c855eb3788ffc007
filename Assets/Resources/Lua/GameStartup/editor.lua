-- The scene editor's own units: LogicEngineDummy holds a scene logic (EditorGui.AddSceneLogic), ScenePrefab a saved
-- prefab scene placed in a scene (SceneManager.AddScenePrefab), GenericGU the unit given to a static object
-- ("Attach GameUnit").
GameUnitFactory.addGameUnit("LogicEngineDummy", "Editor/LogicEngineDummy", "LogicEngineDummy")
GameUnitFactory.addGameUnit("ScenePrefab", "Editor/ScenePrefab", "ScenePrefab")
GameUnitFactory.addGameUnit("GenericGU", "Editor/GenericGU", "GenericGU")
