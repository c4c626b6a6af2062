// Stand-in for the Ixdalor SDK's social service and bank: the bank answers unpaid (it never authorizes a transaction,
// and its dialog shows and hides itself without selling anything).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixdalor
{
    public static class SocialService
    {
        public static List<string> Calls = new List<string>();

        public static void executeLogout(Action<SimpleAPIStatus, Error> callback)
        {
            Calls.Add("executeLogout");
            callback(SimpleAPIStatus.SimpleAPIStatusSuccess, null);
        }

        public static void showCommunityButton(Gravity gravity, string style) => Calls.Add("showCommunityButton");

        public static void hideCommunityButton() => Calls.Add("hideCommunityButton");

        // The dialog shows on the next frame and closes on the one after, as a user who buys nothing.
        public static void openBankDialog()
        {
            Calls.Add("openBankDialog");
            new GameObject("IxdalorBankDialog").AddComponent<BankDialog>();
        }
    }

    class BankDialog : MonoBehaviour
    {
        int frames;

        void Update()
        {
            if (frames++ == 0)
            {
                Ixdalor.RaiseUIVisible(true);
                return;
            }
            Ixdalor.RaiseUIVisible(false);
            Engine.Show("bank: closed, nothing bought");
            Destroy(gameObject);
        }
    }

    public static class BankDebit
    {
        static bool authorizeNext;

        // Test hook: the next continueTransaction (only that one) answers as paid.
        public static void AuthorizeNextForTest() { authorizeNext = true; }

        public static void getTransaction(string transactionId, Action<SimpleAPIStatus, Error, Transaction> callback)
        {
            callback(SimpleAPIStatus.SimpleAPIStatusSuccess, null, new Transaction { transactionId = transactionId });
        }

        public static void continueTransaction(Transaction transaction, Action<CancelableAPIStatus, Error, Transaction> callback)
        {
            if (authorizeNext)
            {
                authorizeNext = false;
                callback(CancelableAPIStatus.CancelableAPIStatusSuccess, null, transaction);
                return;
            }
            callback(CancelableAPIStatus.CancelableAPIStatusCancel, new Error(2, "Ixdalor.Bank", "The payment was not authorized."), transaction);
        }
    }
}
