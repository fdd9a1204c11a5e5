/*
 * Holds one space information entry for display, copied field by field from a
 * SpaceInformationModel when it is constructed. Each property raises a change notification through
 * SetProperty, but nothing in this class changes them after construction.
 */
using System;
using ZallaRa.Enum;
using ZallaRa.Models;
using ZallaRa.ViewModels;
using Xamarin.Forms;

namespace SelroVik.ViewModels.Controls
{
    public class RoomInfoViewModel : BaseViewModel
    {
        #region Private Members

        private string _actionURI;
        private ImageSource _image;
        private DateTime _availableFrom;
        private DateTime _expiryDate;
        private bool _hasImage;
        private int _nodeId;
        private int _spaceInfoId;
        private string _spaceInfoTitle;
        private string _spaceInfoMessage;
        private string _spaceInfoShortMessage;

        #endregion

        #region Public Properties

        public string ActionURI
        {
            get => _actionURI;
            set => SetProperty(ref _actionURI, value);
        }

        public ImageSource Image
        {
            get => _image;
            set => SetProperty(ref _image, value);
        }

        /// <summary>
        /// Copied from the model as given, with no time-zone conversion applied here; the same
        /// holds for Expiry_Date.
        /// </summary>
        public DateTime Available_From
        {
            get => _availableFrom;
            set => SetProperty(ref _availableFrom, value);
        }

        public DateTime Expiry_Date
        {
            get => _expiryDate;
            set => SetProperty(ref _expiryDate, value);
        }

        public bool HasImage
        {
            get => _hasImage;
            set => SetProperty(ref _hasImage, value);
        }

        public int Node_Id
        {
            get => _nodeId;
            set => SetProperty(ref _nodeId, value);
        }

        public int Space_Info_Id
        {
            get => _spaceInfoId;
            set => SetProperty(ref _spaceInfoId, value);
        }

        public string Space_Info_Title
        {
            get => _spaceInfoTitle;
            set => SetProperty(ref _spaceInfoTitle, value);
        }

        public string Space_Info_Message
        {
            get => _spaceInfoMessage;
            set => SetProperty(ref _spaceInfoMessage, value);
        }

        public string Space_Info_Short_Message
        {
            get => _spaceInfoShortMessage;
            set => SetProperty(ref _spaceInfoShortMessage, value);
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The model must not be null, since every field is read from it.
        /// </summary>
        public RoomInfoViewModel(SpaceInformationModel model)
        {
            // ActionURI is kept as the raw string, unlike ImageURI, which is parsed into an image
            // source below.
            ActionURI = model.ActionURI;
            // The image source is built even when Has_Image is not 1. A null ImageURI, or one that
            // is not absolute, leaves Image null.
            Image = model.ImageURI != null && Uri.TryCreate(Uri.EscapeUriString(model.ImageURI), UriKind.Absolute, out var imageUri)
                ? ImageSource.FromUri(imageUri)
                : null;
            Available_From = model.Available_From;
            Expiry_Date = model.Expiry_Date;
            // Only the exact value 1 counts as having an image, so 0 or 2 both give false.
            HasImage = model.Has_Image == 1;
            Node_Id = model.Node_Id;
            Space_Info_Id = model.Space_Info_Id;
            Space_Info_Title = model.Space_Info_Title;
            Space_Info_Message = model.Space_Info_Message;
            Space_Info_Short_Message = model.Space_Info_Short_Message;
        }

        #endregion
    }
}
