using SelroVik.Views.NavigationBar;

namespace SelroVik.Pages.Workspace.Controls
{
    /// <summary>
    /// The named navigation bar and the scene cards of RoomLightingPage's code-built InitializeComponent.
    /// </summary>
    public partial class RoomLightingPage
    {
        private CustomNavigationBar navigationBar;

        private object LoadSceneItemTemplate() => new SceneCardTemplate().LoadDataTemplate();

        private object LoadSelectedSceneItemTemplate() => new SpaceSceneTemplate().LoadDataTemplate();
    }
}
