// Stand-in for the Ixdalor SDK's plain types: statuses, errors, users, transactions, items.
namespace Ixdalor
{
    // The SDK names success both ways; both are the same value.
    public enum SimpleAPIStatus { SimpleAPIStatusSuccess = 0, SimpleAPIStatusError = 1, Success = SimpleAPIStatusSuccess }

    public enum CancelableAPIStatus { CancelableAPIStatusSuccess, CancelableAPIStatusError, CancelableAPIStatusCancel }

    public enum Gravity { TopLeft, TopRight, BottomLeft, BottomRight }

    public class Error
    {
        public int code;
        public string domain;
        public string localizedDescription;
        public string description;

        public Error(int code, string domain, string localizedDescription)
        {
            this.code = code;
            this.domain = domain;
            this.localizedDescription = localizedDescription;
            description = localizedDescription;
        }
    }

    public class User
    {
        public string uid;
    }

    public class Transaction
    {
        public string transactionId;
    }

    public class ItemData
    {
        public string itemId;
    }
}
