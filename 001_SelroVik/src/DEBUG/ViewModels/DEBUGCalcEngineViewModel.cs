/*
 * Evaluates the typed expression with DataTable.Compute and shows the result, or the error's
 * message, in an alert on the main page.
 */
using System;
using System.Data;
using System.Globalization;
using System.Reactive;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;
using ZallaRa.Resources;

namespace SelroVik.DEBUG.ViewModels
{
    /// <summary>
    /// Works out the arithmetic expression typed in (e.g. "(2 + 3) * 4") and shows its result.
    /// </summary>
    public class DEBUGCalcEngineViewModel : ReactiveObject
    {
        public DEBUGCalcEngineViewModel()
        {
            ExecuteCalcCommand = ReactiveCommand.CreateFromTask(ExecuteCalcAsync);
        }

        [Reactive] public string CalcEngineText { get; set; }

        public ReactiveCommand<Unit, Unit> ExecuteCalcCommand { get; }

        /// <summary>
        /// The expression's value, or the reason it has none.
        /// </summary>
        public static string Calculate(string expression)
        {
            try
            {
                // The invariant culture writes the result with a decimal point whatever the device
                // language; (2 + 3) * 4 gives 20.
                return Convert.ToString(new DataTable().Compute(expression, null), CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is EvaluateException || e is SyntaxErrorException || e is ArgumentException || e is OverflowException)
            {
                // Only these expression errors become the shown text; any other exception goes on
                // to the caller.
                return e.Message;
            }
        }

        private Task ExecuteCalcAsync()
        {
            // A text left empty is passed as an empty string rather than null.
            return Application.Current.MainPage.DisplayAlert("Result", Calculate(CalcEngineText ?? string.Empty), AppResources.OK);
        }
    }
}
