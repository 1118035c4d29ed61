/*
 * No-op mediator: every state lookup returns null, function calls do nothing, and Request is never
 * raised.
 */
namespace RICBox.Core
{
    public class FakeUiMediator : IUiMediator
    {
        public event EventHandler<UiRequestEventArgs>? Request;

        public UiState? GetState(string name)
        {
            return null;
        }

        public void InvokeFunction(string name)
        {
        }
    }
}
