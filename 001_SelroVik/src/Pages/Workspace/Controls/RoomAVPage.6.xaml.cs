/*
 * Declares, inside this part of the page class, a private value type that pairs a workspace with a
 * space scene so both travel together as one value.
 */
namespace SelroVik.Pages.Workspace.Controls
{
    using SelroVik.Helpers;
    using SelroVik.Services;
    using ZallaRa.Messages;
    using ZallaRa.Models;
    using ZallaRa.Services;
    using SkiaSharp;
    using Syncfusion.SfNumericUpDown.XForms;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;


    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomAVPage : ContentPage
    {
        #region Private Struct

        /// <summary>
        /// As a struct, assigning or passing it copies both references.
        /// </summary>
        private struct SwitchModel
        {
            public VALRITOWorkspaceModel Workspace;
            public SpaceSceneModel Model;

            /// <summary>
            /// No null checks are made, so either field may hold null.
            /// </summary>
            public SwitchModel(VALRITOWorkspaceModel ws, SpaceSceneModel model)
            {
                this.Workspace = ws;
                this.Model = model;
            }

        }

        #endregion
    }
}
