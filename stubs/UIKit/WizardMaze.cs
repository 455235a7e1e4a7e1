// Stand-in for the WizardMaze.Scripts namespace, imported by LevelManager though nothing in it is used (a type is needed for the namespace to exist).
namespace WizardMaze.Scripts { internal static class WizardMazeNamespace { } }
