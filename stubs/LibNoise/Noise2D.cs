// Plain stand-in for LibNoise's Noise2D, which no registry serves: BlockCache declares a field of it and calls nothing.
namespace LibNoise.Unity {
	public class Noise2D {
	}
}
