using Xunit;

// The game keeps its state in statics (CharacterManager, GameController, the engine stand-in's player).
[assembly: CollectionBehavior(DisableTestParallelization = true)]
