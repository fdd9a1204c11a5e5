using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using SelroVik.Pages.Equipment;
using Xunit;
using static SelroVik.Tests.AppFixture;

namespace SelroVik.Tests
{
    [Collection(AppCollection.Name)]
    public class ScratchEq
    {
        private readonly AppFixture _app;
        public ScratchEq(AppFixture app) { _app = app; _app.SignIn(); }

        [Fact]
        public void Scratch()
        {
            int n = 0;
            void OnShown(Xamarin.Forms.Page p) { File.AppendAllText("/tmp/eq.log", DateTime.Now.ToString("HH:mm:ss.fff") + " shown " + p.GetType().Name + " " + p.GetHashCode() + "\n"); if (p is EquipmentDetailPage e) e.ViewModel.Refresh.Subscribe(_ => { n++; File.AppendAllText("/tmp/eq.log", "refresh " + n + "\n" + Environment.StackTrace + "\n"); }); }
            Xamarin.Forms.Platform.Android.HeadlessPlatform.PageShown += OnShown;
            Ui(() => Xamarin.Forms.Application.Current.ModalPushing += (s, e) => File.AppendAllText("/tmp/eq.log", "PUSH " + e.Modal.GetType().Name + "\n" + Environment.StackTrace + "\n"));
            _app.GoTo("equipmentdetail?eq=NO-SUCH-THING");
            var eq = Ui(() => Xamarin.Forms.Shell.Current.Navigation.NavigationStack.OfType<EquipmentDetailPage>().Last());
            Ui(() => eq.ViewModel.Refresh.IsExecuting.Subscribe(x => File.AppendAllText("/tmp/eq.log", DateTime.Now.ToString("HH:mm:ss.fff") + " executing " + x + "\n" + (x ? Environment.StackTrace : "") + "\n")));
            System.Threading.Thread.Sleep(3000);
            Pump();
            File.AppendAllText("/tmp/eq.log", "n=" + n + " " + Screen + "\n");
            string Stacks() => Ui(() => { var nav = Xamarin.Forms.Application.Current.MainPage.Navigation; var sh = Xamarin.Forms.Shell.Current; return "app modal: " + string.Join(",", nav.ModalStack.Select(p => p.GetType().Name)) + " shell nav: " + string.Join(",", sh.Navigation.NavigationStack.Select(p => p?.GetType().Name)) + " shell modal: " + string.Join(",", sh.Navigation.ModalStack.Select(p => p.GetType().Name)) + " cur " + CurrentPage.GetType().Name; });
            File.AppendAllText("/tmp/eq.log", Stacks() + "\n");
            Tap("OK");
            System.Threading.Thread.Sleep(1000); Pump();
            File.AppendAllText("/tmp/eq.log", "after OK " + Stacks() + "\n");
        }
    }
}
