namespace Scenes
{
    /// <summary>TopScene (build index 2): a shell for now, so that the login lands somewhere.</summary>
    public static class TopScene
    {
        public static void Build()
        {
            Scenes.Build.Object<Zenject.SceneContext>("SceneContext");
            Scenes.Build.CameraAndEvents();
            Scenes.Build.Canvas();
        }
    }
}
