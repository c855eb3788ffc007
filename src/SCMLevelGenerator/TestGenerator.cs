/*
 * Builds a straight test level: a start room followed by 20 random rooms, laid end to end along x.
 * Each room opens its left- or up-facing doors toward the previous room.
 */
using UnityEngine;

namespace SCMLevelGenerator
{
	public class TestGenerator : LevelGenerator
	{

		public TestGenerator (LevelGeneratorBehaviour _generatorBehaviour)
			: base(_generatorBehaviour)
		{

		}

		public override void generate (MonoBehaviour mb, LevelRoot level)
		{
			RoomBehaviour lastRoom = null;
			float currentPosition = 0.0f;
			RoomBehaviour room = addRoom (tileset + "_start.scene", new Vector3 (currentPosition,0.0f,0.0f));
			room.open ();
			currentPosition += room.metadata.width;
			openDoors (room, lastRoom);
			lastRoom = room;
			int index = -1;
			for (int i = 0; i < 20; ++i) {
                // Redraws a random index until it names a room other than the start scene; index
                // starts at -1 to force at least one draw.
                for (; index < 0 || roomsMetadata[index].name == tileset + "_start.scene"; index = Random.Range (0, roomsMetadata.Length)) {}
				room = addRoom (roomsMetadata [index].name, new Vector3 (currentPosition, 0.0f, 0.0f));
				openDoors (room, lastRoom);
				currentPosition += roomsMetadata [index].width;
				lastRoom = room;
				index = -1;
			}
		}

		void openDoors (RoomBehaviour room, RoomBehaviour lastRoom)
		{
			for (int i = 0; i < room.metadata.doors.Length; ++i) {
				if (!room.metadata.doors [i].active)
					continue;
				// Only active doors facing left or up are opened, each passed to addDoor together
				// with lastRoom, which is null for the start room.
				if (room.metadata.doors [i].direction == Vector3.left || room.metadata.doors [i].direction == Vector3.up)
					addDoor (room, room.metadata.doors [i], lastRoom, true);
			}
		}
	}
}
