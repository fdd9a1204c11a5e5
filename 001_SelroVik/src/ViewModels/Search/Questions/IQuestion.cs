/*
 * Contract for a question exposing a continue signal, a skip check and an async update, plus
 * question kinds that combine bitwise, e.g. What | Who is 5.
 */
using System;
using System.Threading.Tasks;

namespace SelroVik.ViewModels.Search.Questions
{
    public interface IQuestion
    {
        IObservable<bool> CanContinue { get; }
        bool ShouldSkip();
        Task Update();
    }
    [Flags]
    public enum QuestionType
    {
        What = 1,
        When = 2,
        Who = 4,
        Extra = 8
    }
}
