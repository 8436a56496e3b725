/*
 * Provides a scene with no widgets or behaviour beyond what BaseScene itself supplies.
 */
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace SamuraiBeatdown
{
    public class EmptyScene : BaseScene
    {
        public static EmptyScene Instance;

        public EmptyScene()
            : base()
        {
        }
    }
}
