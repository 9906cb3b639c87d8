// Plain stand-in for LibNoise's RiggedMultifractal, which no registry serves: BlockCache declares a field of it and calls nothing.
namespace LibNoise.Unity.Generator {
	public class RiggedMultifractal {
	}
}
