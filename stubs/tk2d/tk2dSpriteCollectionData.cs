// Stand-in for 2D Toolkit's tk2dSpriteCollectionData: named by tk2dRuntime.ISpriteCollectionForceBuild only.
public class tk2dSpriteCollectionData
{
}
