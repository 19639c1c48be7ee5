/*
 * Lets an object say whether it uses a sprite collection, then rebuild.
 */
namespace tk2dRuntime
{
	public interface ISpriteCollectionForceBuild
	{

		bool UsesSpriteCollection( tk2dSpriteCollectionData spriteCollection );

		void ForceBuild();

	}

}
