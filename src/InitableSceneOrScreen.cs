/*
 * Pairs a setup call, InitScene, with its teardown, DeinitScene.
 */
namespace SamuraiBeatdown
{
    public interface InitableSceneOrScreen
    {
        void InitScene ();

        void DeinitScene ();
    }

}
