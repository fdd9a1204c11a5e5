namespace SelroVik.Tests
{
    // Scratch: kept only while ScratchTasksArea.cs (another helper's scratch file) calls it; delete with it.
    static class HomeTestsInit { public static void Touch() => Xamarin.Forms.Forms.Init(null, null); }
}
