// Stand-in for the VacuumShaders Terrain To Mesh plug-in (not available here): the game only imports its namespace.
namespace VacuumShaders.TerrainToMesh {
	internal static class Placeholder {
	}
}
