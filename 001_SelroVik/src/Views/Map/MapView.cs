using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SelroVik.Services;
using SelroVik.ViewModels;
using SelroVik.ViewModels.Equipment;
using SelroVik.ViewModels.Search;
using SelroVik.ViewModels.Spaces;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace SelroVik.Views.Map
{
    /// <summary>
    /// A floor's plan, drawn from the floor's SVG (FloorMap) on a Skia canvas (MapElement): the plan, its
    /// layers, the spaces coloured by state (the given Spaces, else the floor's spaces) or the equipment, the
    /// selected space or equipment highlighted and the focus points marked. Tapping a space selects it.
    /// </summary>
    public class MapView : ContentView
    {
        public static readonly BindableProperty FloorProperty = BindableProperty.Create(nameof(Floor), typeof(FloorViewModel), typeof(MapView));
        public static readonly BindableProperty SpaceProperty = BindableProperty.Create(nameof(Space), typeof(SpaceViewModel), typeof(MapView));
        public static readonly BindableProperty SpacesProperty = BindableProperty.Create(nameof(Spaces), typeof(IEnumerable<SpaceViewModel>), typeof(MapView));
        public static readonly BindableProperty SelectedSpaceProperty = BindableProperty.Create(nameof(SelectedSpace), typeof(SpaceViewModel), typeof(MapView),
            propertyChanged: (b, o, n) => ((MapView)b).OnSelectionChanged());
        public static readonly BindableProperty EquipmentProperty = BindableProperty.Create(nameof(Equipment), typeof(EquipmentViewModel), typeof(MapView));
        public static readonly BindableProperty SelectedEquipmentProperty = BindableProperty.Create(nameof(SelectedEquipment), typeof(EquipmentViewModel), typeof(MapView),
            propertyChanged: (b, o, n) => ((MapView)b).OnSelectionChanged());
        public static readonly BindableProperty FocusPointProperty = BindableProperty.Create(nameof(FocusPoint), typeof(Point), typeof(MapView), Point.Zero,
            propertyChanged: (b, o, n) => ((MapView)b).Invalidate());
        public static readonly BindableProperty SecondaryFocusPointProperty = BindableProperty.Create(nameof(SecondaryFocusPoint), typeof(Point), typeof(MapView), Point.Zero,
            propertyChanged: (b, o, n) => ((MapView)b).Invalidate());
        public static readonly BindableProperty IsMapLoadedProperty = BindableProperty.Create(nameof(IsMapLoaded), typeof(bool), typeof(MapView), false);
        public static readonly BindableProperty IsSpaceSelectedProperty = BindableProperty.Create(nameof(IsSpaceSelected), typeof(bool), typeof(MapView), false);

        private readonly MapElement _canvas;
        private readonly Dictionary<long, SKPoint> _touches = new Dictionary<long, SKPoint>();
        private FloorMap _floorMap;
        private SKPicture _itemsPicture;
        private SKPicture _selectedPicture;
        private List<SpaceViewModel> _shownSpaces = new List<SpaceViewModel>();
        private SKMatrix _mapToView = SKMatrix.CreateIdentity();

        public MapView()
        {
            _canvas = new MapElement { EnableTouchEvents = true, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
            _canvas.PaintSurface += OnPaintSurface;
            _canvas.Touch += OnTouch;
            Content = _canvas;
            ViewSelectedSpaceCommand = new Command<SearchRequest>(request =>
            {
                if (SelectedSpace == null)
                    return;
                if (request != null)
                    SelectedSpace.SearchRequest = request;
                SelectedSpace.SearchShowDetailCommand.Execute(null);
            });
        }

        /// <summary>
        /// The floor drawn; when none is set, the floor of Space (or of a space the view is bound to).
        /// </summary>
        public FloorViewModel Floor { get => (FloorViewModel)GetValue(FloorProperty); set => SetValue(FloorProperty, value); }

        /// <summary>
        /// A space the map is about, such as the one a detail page shows.
        /// </summary>
        public SpaceViewModel Space { get => (SpaceViewModel)GetValue(SpaceProperty); set => SetValue(SpaceProperty, value); }

        /// <summary>
        /// The spaces to colour; when null, every space of the floor.
        /// </summary>
        public IEnumerable<SpaceViewModel> Spaces { get => (IEnumerable<SpaceViewModel>)GetValue(SpacesProperty); set => SetValue(SpacesProperty, value); }

        public SpaceViewModel SelectedSpace { get => (SpaceViewModel)GetValue(SelectedSpaceProperty); set => SetValue(SelectedSpaceProperty, value); }

        public EquipmentViewModel Equipment { get => (EquipmentViewModel)GetValue(EquipmentProperty); set => SetValue(EquipmentProperty, value); }

        public EquipmentViewModel SelectedEquipment { get => (EquipmentViewModel)GetValue(SelectedEquipmentProperty); set => SetValue(SelectedEquipmentProperty, value); }

        /// <summary>
        /// A point of the plan to mark, e.g. the centre of the space looked for; Point.Zero marks nothing.
        /// </summary>
        public Point FocusPoint { get => (Point)GetValue(FocusPointProperty); set => SetValue(FocusPointProperty, value); }

        public Point SecondaryFocusPoint { get => (Point)GetValue(SecondaryFocusPointProperty); set => SetValue(SecondaryFocusPointProperty, value); }

        public bool IsMapLoaded { get => (bool)GetValue(IsMapLoadedProperty); private set => SetValue(IsMapLoadedProperty, value); }

        public bool IsSpaceSelected { get => (bool)GetValue(IsSpaceSelectedProperty); private set => SetValue(IsSpaceSelectedProperty, value); }

        /// <summary>
        /// The spaces coloured on the plan by the last load.
        /// </summary>
        public IReadOnlyList<SpaceViewModel> ShownSpaces => _shownSpaces;

        /// <summary>
        /// The floor plan loaded last; null before a load.
        /// </summary>
        public FloorMap FloorMap => _floorMap;

        /// <summary>
        /// Opens the selected space's details; a search request given goes with it, for booking from there.
        /// </summary>
        public ICommand ViewSelectedSpaceCommand { get; }

        /// <summary>
        /// Loads the floor's plan and colours what the context shows: spaces, or equipment (the layer of
        /// equipType in front). A floor without a plan leaves the map not loaded.
        /// </summary>
        public async Task LoadMap(MapContext context, string equipType = null)
        {
            var boundSpace = Space ?? BindingContext as SpaceViewModel;
            var floor = Floor ?? boundSpace?.Floor ?? Equipment?.Floor;
            var uri = floor?.Model?.Floor_MapURI;

            var map = new FloorMap();
            await map.LoadMapFromURI(uri);
            _floorMap = map;
            _itemsPicture = null;
            _shownSpaces = new List<SpaceViewModel>();
            if (!map.IsReady)
            {
                IsMapLoaded = false;
                Invalidate();
                return;
            }

            map.SetContext(context, equipType);
            var building = BuildingService.Instance.SelectedBuilding;
            if (context == MapContext.Equipment)
            {
                var equipment = building?.Equipment.Where(e => e.Floor?.NodeId == floor.NodeId).ToList() ?? new List<EquipmentViewModel>();
                equipment.AddRange(new[] { Equipment, SelectedEquipment }.Where(e => e != null && !equipment.Contains(e)).Distinct());
                foreach (var item in equipment)
                    item.MapSpaceCenter = map.GetSpacePosition(item.Equip_Id);
                _itemsPicture = map.GetAllEquipmentBitmap(equipment);
            }
            else
            {
                var spaces = Spaces?.ToList() ?? building?.Spaces.Where(s => s.Floor?.NodeId == floor.NodeId).ToList() ?? new List<SpaceViewModel>();
                if (boundSpace != null && !spaces.Contains(boundSpace))
                    spaces.Add(boundSpace);
                _shownSpaces = spaces.Where(s => s.Floor == null || s.Floor.NodeId == floor.NodeId).ToList();
                foreach (var space in _shownSpaces)
                    space.MapSpaceCenter = map.GetSpacePosition(space.SpaceId);
                _itemsPicture = map.GetAllSpacesBitmap(_shownSpaces);
            }

            IsMapLoaded = true;
            OnSelectionChanged();
        }

        /// <summary>
        /// Forgets the fingers on the map, e.g. when a drawer opens over it mid-gesture.
        /// </summary>
        public void ClearTouches()
        {
            _touches.Clear();
        }

        private void OnSelectionChanged()
        {
            IsSpaceSelected = SelectedSpace != null;
            _selectedPicture = null;
            if (_floorMap?.IsReady == true)
            {
                if (SelectedSpace != null)
                    _selectedPicture = _floorMap.GetElementBitmap(SelectedSpace.SpaceId, App.GetThemeColor("ui-primary"), App.GetThemeColor("ui-primary-pastel"));
                else if (SelectedEquipment != null)
                    _selectedPicture = _floorMap.GetElementBitmap(SelectedEquipment.Equip_Id, App.GetThemeColor("ui-primary"), App.GetThemeColor("ui-primary-pastel"));
            }
            Invalidate();
        }

        private void Invalidate() => _canvas?.InvalidateSurface();

        private void OnPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            var canvas = e.Surface.Canvas;
            canvas.Clear(SKColors.Transparent);
            if (_floorMap?.IsReady != true)
                return;

            // The plan is fitted into the view, keeping its proportions.
            var plan = _floorMap.FullMap?.CullRect ?? SKRect.Empty;
            if (plan.Width <= 0 || plan.Height <= 0)
                return;
            var scale = Math.Min(e.Info.Width / plan.Width, e.Info.Height / plan.Height);
            _mapToView = SKMatrix.CreateScale(scale, scale);

            canvas.Save();
            canvas.SetMatrix(_mapToView);
            canvas.DrawPicture(_floorMap.StaticLayer);
            foreach (var layer in _floorMap.Layers.Where(l => l.IsVisible))
                canvas.DrawPicture(layer.RenderLayer());
            if (_itemsPicture != null)
                canvas.DrawPicture(_itemsPicture);
            if (_selectedPicture != null)
                canvas.DrawPicture(_selectedPicture);

            using (var paint = new SKPaint { Style = SKPaintStyle.Stroke, StrokeWidth = 3, IsAntialias = true })
            {
                paint.Color = ToSkia(App.GetThemeColor("ui-primary"));
                if (FocusPoint != Point.Zero)
                    canvas.DrawCircle((float)FocusPoint.X, (float)FocusPoint.Y, 12, paint);
                paint.Color = ToSkia(App.GetThemeColor("ui-secondary"));
                if (SecondaryFocusPoint != Point.Zero)
                    canvas.DrawCircle((float)SecondaryFocusPoint.X, (float)SecondaryFocusPoint.Y, 12, paint);
            }
            canvas.Restore();
        }

        private void OnTouch(object sender, SKTouchEventArgs e)
        {
            switch (e.ActionType)
            {
                case SKTouchAction.Pressed:
                    _touches[e.Id] = e.Location;
                    break;
                case SKTouchAction.Released:
                    // A tap (released where it was pressed) selects the space under it, or clears the selection.
                    if (_touches.TryGetValue(e.Id, out var start) && SKPoint.Distance(start, e.Location) < 10 && _floorMap?.IsReady == true
                        && _mapToView.TryInvert(out var viewToMap))
                    {
                        var id = _floorMap.SpaceHitTest(viewToMap.MapPoint(e.Location), out _);
                        SelectedSpace = _shownSpaces.FirstOrDefault(s => string.Equals(s.SpaceId, id, StringComparison.InvariantCultureIgnoreCase));
                    }
                    _touches.Remove(e.Id);
                    break;
                case SKTouchAction.Cancelled:
                    _touches.Remove(e.Id);
                    break;
            }
            e.Handled = true;
        }

        private static SKColor ToSkia(Color color) =>
            color.IsDefault ? SKColors.Gray : new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
    }
}
