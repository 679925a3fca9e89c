/*
 * Queues purchases for server-side verification, sends them one at a time through
 * BillingSocketWrapper, and keeps whatever is pending in PlayerPrefs. A purchase first goes out as
 * a register command. A code 1 reply gives it a payment id, after which a verify command is
 * queued; code 2 replies carry a status, which is mapped to VerificationResult and reported
 * through OnVerificationResult. _writeQueue holds purchases awaiting registration, and
 * _purchaseResultsDictionary holds registered ones. Setup must run before anything is sent, and
 * three timers drive the retries.
 */
using System.IO;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using System.Linq;
using System.Text;

namespace GALMEZA.Billing.Verification
{

    public class BillingVerificator : MonoBehaviour, IVerificator
    {
        /// <summary>
        /// One-shot delay after a connect is requested; if no reply has stopped it by then,
        /// OnReconnectTimer closes the socket and tries again.
        /// </summary>
        private const float CHECK_RECONNECT_TIME = 5.0f;

        /// <summary>
        /// Interval of the repeating timer that re-queues the head unregistered purchase and
        /// retries sending.
        /// </summary>
        private const float CHECK_MESSAGE_QUEUE_TIME = 1.5f;

        /// <summary>
        /// PlayerPrefs key under which SerializeMessageQueue stores the XML snapshot and
        /// DeserializeMessageQueue reads it back.
        /// </summary>
        private const string MESSAGE_KEY = "BillingMessageQueue";

        public event VerificationResultDelegate OnVerificationResult;

        private ConnectionInfo _connectionInfo = null;

        /// <summary>
        /// Null until Setup runs SetupTimers; RequestVerification only touches it once
        /// _connectionInfo, which is also set in Setup, is non-null.
        /// </summary>
        private Timer _reconnectionTimer;

        private Timer _cmdTimer;
        private Timer _delayedPaymentsTimer;

        /// <summary>
        /// Payment ids answered with TryAgain or restored from storage; OnDelayedPaymentsTimer
        /// queues a verify command for each of them on every tick.
        /// </summary>
        private List<long> _delayedPaymentIdList = new List<long>();

        /// <summary>
        /// Purchases awaiting a register reply, in send order; OnServerRegisterTransactionCallback
        /// assumes each code 1 reply belongs to the head.
        /// </summary>
        private Queue<IPurchaseData> _writeQueue = new Queue<IPurchaseData>();

        /// <summary>
        /// Default until Setup replaces it; only FirstMinuteVerifyTime is read, as the interval of
        /// the delayed payments timer.
        /// </summary>
        private VerificationTimers _timersConfig = new VerificationTimers(1.0f, 600.0f, 60.0f);

        /// <summary>
        /// Outgoing commands. The head is resent on every connection until a reply dequeues it, so
        /// commands go out strictly in order.
        /// </summary>
        private Queue<PaymentNetData> _messageDataQueue = new Queue<PaymentNetData>(10);

        /// <summary>
        /// Packed into register commands by ToBytes; Setup replaces it and repacks the queued
        /// register commands.
        /// </summary>
        private byte _applicationID = 3;

        /// <summary>
        /// Registered purchases keyed by server payment id, kept until a Success or Error status
        /// arrives and persisted together with _writeQueue.
        /// </summary>
        private Dictionary<long, IPurchaseData> _purchaseResultsDictionary = new Dictionary<long, IPurchaseData>();

        private BillingSocketWrapper _socketWrapper = new BillingSocketWrapper();

        private void OnEnable()
        {
            // On the first enable, restored purchases are only queued, because RequestVerification
            // does nothing until Setup supplies connection info.
            DeserializeMessageQueue();

            _socketWrapper.OnDataReceived += OnDataReceivedHandler;
            _socketWrapper.OnSocketAvailable += OnSocketAvailableHandler;
            _socketWrapper.OnSocketRelease += OnSocketReleaseHandler;
        }

        private void OnDisable()
        {
            // Saves the pending purchases so they are restored on the next enable.
            SerializeMessageQueue();

            _socketWrapper.OnDataReceived -= OnDataReceivedHandler;
            _socketWrapper.OnSocketAvailable -= OnSocketAvailableHandler;
            _socketWrapper.OnSocketRelease -= OnSocketReleaseHandler;

        }

        /// <summary>
        /// Ignores null and any command already queued, as judged by PaymentNetData's equality; the
        /// repeating timers call this on every tick, so copies are filtered out here.
        /// </summary>
        public void AddCommand(PaymentNetData data)
        {
            if (data == null)
                return;
            if (!_messageDataQueue.Contains(data))
            {
                _messageDataQueue.Enqueue(data);
            }
        }

        /// <summary>
        /// Rejects a purchase that is already queued, by reference or by equal Token, without
        /// sending or persisting anything. A new purchase is queued and packed as a register
        /// command with the current application id; it is then persisted, and a connection is
        /// requested.
        /// </summary>
        public void WritePurchaseData(IPurchaseData data)
        {
            if(data == null)
            {
                Debug.Log("CAN'T WRITE EMPTY DATA!");
                return;
            }

            List<IPurchaseData> donorListCopy = _writeQueue.ToList();

            if (!_writeQueue.Contains(data) && donorListCopy.Find(d => d.Token.Equals(data.Token)) == null)
            {
                _writeQueue.Enqueue(data);

                IPurchaseData cmdData = data;

                byte[] byteData = cmdData.ToBytes(_applicationID);

                PaymentNetData netData = new PaymentNetData(cmdData.Token, byteData);

                AddCommand(netData);

                Debug.Log("###### [BillingManager] -> WritePurchaseData messageQueue length : " + _messageDataQueue.Count);

                SerializeMessageQueue();

                RequestVerification();
            }
        }

        /// <summary>
        /// Can be called again: it stops and recreates the timers, and closes a busy socket so the
        /// next connection uses the new info.
        /// </summary>
        public void Setup(byte applicationID, VerificationTimers timersConfig, ConnectionInfo info)
        {
            _timersConfig = timersConfig;

            _connectionInfo = info;
            _applicationID = applicationID;
            _socketWrapper.Setup(info);

            // purchases queued before the setup (restored, or bought before the config came) were packed with the default id
            Queue<PaymentNetData> queued = _messageDataQueue;
            _messageDataQueue = new Queue<PaymentNetData>();
            foreach (PaymentNetData netData in queued)
            {
                // Register commands are matched to their purchase by Token; verify commands are
                // keyed by payment id, so they find no match and are kept as they are.
                IPurchaseData purchase = _writeQueue.FirstOrDefault(d => d.Token == netData.ID);
                AddCommand(purchase != null ? new PaymentNetData(netData.ID, purchase.ToBytes(_applicationID)) : netData);
            }

            SetupTimers();

            if (_socketWrapper.IsBusy)
            {
                _socketWrapper.CloseSocket();
            }
        }

        /// <summary>
        /// Stops the old timers first so repeated Setup calls don't leave earlier coroutines
        /// firing; the reconnection timer is created here but only started by RequestVerification.
        /// </summary>
        private void SetupTimers()
        {
            if(_reconnectionTimer != null)
            {
                _reconnectionTimer.Stop();
            }
            if (_cmdTimer != null)
            {
                _cmdTimer.Stop();
            }
            if (_delayedPaymentsTimer != null)
            {
                _delayedPaymentsTimer.Stop();
            }

            _reconnectionTimer = new BasicTimer(this, OnReconnectTimer, false, CHECK_RECONNECT_TIME);
            _cmdTimer = new BasicTimer(this, OnCMDCheckTimer, true, CHECK_MESSAGE_QUEUE_TIME);
            _delayedPaymentsTimer = new BasicTimer(this, OnDelayedPaymentsTimer, true, _timersConfig.FirstMinuteVerifyTime);

            _cmdTimer.Run();
            _delayedPaymentsTimer.Run();
        }

        /// <summary>
        /// Connects only when the socket is idle, a command is queued and Setup has run. Each
        /// connect starts the reconnection timer, and the actual write happens later in
        /// OnSocketAvailableHandler.
        /// </summary>
        private void RequestVerification()
        {
            if (!_socketWrapper.IsBusy)
            {
                if (_messageDataQueue != null && _messageDataQueue.Count > 0)
                {
                    if (_connectionInfo != null)
                    {
                        _reconnectionTimer.Run();

                        _socketWrapper.Connect();
                    }
                }
            }
        }

        private void Update()
        {
            // Drives the wrapper's completion flags every frame; without this no handshake, reply
            // or close is ever processed.
            _socketWrapper.Update();
        }

        private void OnSocketReleaseHandler()
        {
        }

        private void OnSocketAvailableHandler()
        {
            if (_messageDataQueue != null && _messageDataQueue.Count > 0)
            {
                // Sends the head without removing it, so a connection that gets no reply leaves it
                // queued for the next try.
                PaymentNetData netData = _messageDataQueue.Peek();
                if (netData != null)
                {
                    _socketWrapper.Write(netData.CommandData);
                }
            }
        }

        private void OnDataReceivedHandler(byte[] answerDataBytes)
        {
            // Any reply, even a failed read, cancels the reconnect timeout, because the wrapper
            // closes the socket right after this handler returns.
            _reconnectionTimer.Stop();

            if (answerDataBytes != null)
            {
                // Only a real reply removes the head command, and a null reply keeps it for
                // resending. A reply with an unknown code still dequeues it.
                _messageDataQueue.Dequeue();

                // Byte 0 is the reply code. Code 1 answers a register command, with the payment id
                // from byte 1; code 2 answers a verify command, with the status in byte 1 and the
                // payment id from byte 2.
                byte commandCode = answerDataBytes[0];

                Debug.Log("###### [BillingManager] -> SendPaymentRequest commandCode : " + commandCode);

                if (commandCode == 1)
                {
                    long paymentID = ConversionRules.GetLongFromBytes(answerDataBytes, 1);

                    Debug.Log("###### [BillingManager] -> SendPaymentRequest paymentId : " + paymentID);

                    // When VerifyProduct is called from here, the socket is still busy, because
                    // CloseSocket runs after this handler. The new verify command is therefore
                    // sent by a later RequestVerification, such as the next command timer tick.
                    OnServerRegisterTransactionCallback(paymentID);

                }
                else if (commandCode == 2)
                {
                    byte purchaseStatus = answerDataBytes[1];
                    long paymentID = ConversionRules.GetLongFromBytes(answerDataBytes, 2);

                    Debug.Log("###### [BillingManager] -> SendPaymentRequest purchaseStatus : " + purchaseStatus);

                    OnServerVerificationResultCallback(paymentID, purchaseStatus);
                }
            }
        }

        /// <summary>
        /// Queues a verify command for every registered purchase, behind any commands already
        /// pending.
        /// </summary>
        public void VerifyProducts()
        {
            foreach (var paymentId in _purchaseResultsDictionary.Keys)
            {
                VerifyProduct(paymentId, IsSubscription(paymentId));
            }
        }

        /// <summary>
        /// Builds a verify command (type byte 0x04 for subscriptions, 0x02 otherwise, followed by
        /// the payment id bytes), encrypts it and queues it under the payment id as text.
        /// </summary>
        public void VerifyProduct(long paymentId, bool isSubscription)
        {
            Debug.Log("###### [BillingManager] -> VerifyProduct paymentId : " + paymentId);

            int totalByteLength = 1;

            byte[] paymentIdBytes = ConversionRules.LongToBytes(paymentId);

            totalByteLength += paymentIdBytes.Length;

            byte[] finalCommand = null;

            // The stream is sized exactly to the command, so GetBuffer returns just those bytes;
            // if the id converts to 8 bytes, the buffer is 9 bytes long.
            using (MemoryStream ms = new MemoryStream(totalByteLength))
            {
                ms.WriteByte(isSubscription ? (byte)0x04 : (byte)0x02);

                ms.Write(paymentIdBytes, 0, paymentIdBytes.Length);

                finalCommand = ms.GetBuffer().EncryptCommand();
            }

            if (finalCommand != null)
            {
                PaymentNetData netData = new PaymentNetData(paymentId.ToString(), finalCommand);

                AddCommand(netData);
            }

            RequestVerification();
        }

        private void OnServerRegisterTransactionCallback(long paymentID)
        {
            // Takes the head purchase as the one this reply belongs to. A negative id resubmits it
            // at the tail of the queue with a new register command; otherwise the purchase is
            // stored and verification starts.
            IPurchaseData purchase = _writeQueue.Dequeue();

            if (paymentID < 0)
            {
                WritePurchaseData(purchase);
            }
            else
            {
                purchase.PaymentID = paymentID;

                // For a known id the first stored purchase is kept, but a verify command is still
                // queued.
                if (!_purchaseResultsDictionary.ContainsKey(paymentID))
                    _purchaseResultsDictionary.Add(paymentID, purchase);

                VerifyProduct(paymentID, purchase.Type == PurchaseType.Subscription);
            }
        }

        private void OnServerVerificationResultCallback(long paymentID, byte purchaseStatus)
        {
            // The purchase is looked up before the handlers remove it, so the event can still
            // carry it; a status outside the three cases only reaches the event.
            IPurchaseData data = null;
            if (_purchaseResultsDictionary.ContainsKey(paymentID))
            {
                data = _purchaseResultsDictionary[paymentID];
            }

            switch ((VerificationResult)purchaseStatus)
            {
                case VerificationResult.Error:
                    VerificationError(paymentID);
                    break;
                case VerificationResult.TryAgain:
                    VerificationTryAgain(paymentID, data);
                    break;
                case VerificationResult.Success:
                    VerificationSuccess(paymentID, data);
                    break;
            }

            // Raised for every status, but RaiseOnVerificationResult drops it when the payment id
            // isn't registered.
            RaiseOnVerificationResult((VerificationResult)purchaseStatus, data);
        }

        private void VerificationSuccess(long paymentID, IPurchaseData purchaseData)
        {
            // Forgets the payment and persists at once, so it isn't restored and verified again on
            // the next enable.
            _delayedPaymentIdList.Remove(paymentID);

            _purchaseResultsDictionary.Remove(paymentID);

            SerializeMessageQueue();

        }

        private void VerificationTryAgain(long paymentID, IPurchaseData purchaseData)
        {
            // The delayed timer will retry this id; the purchase stays registered and persisted.
            if (!_delayedPaymentIdList.Contains(paymentID))
            {
                _delayedPaymentIdList.Add(paymentID);
            }
        }

        private void VerificationError(long paymentID)
        {
            // An error ends tracking the same way a success does, and listeners still get Error
            // through the event.
            Debug.LogError("###### Verify error payment id : " + paymentID);

            VerificationSuccess(paymentID, null);
        }

        private void SerializeMessageQueue()
        {
            // Queued and registered purchases are stored together; DeserializeMessageQueue tells
            // them apart by PaymentID.
            List<IPurchaseData> serializationDataList = new List<IPurchaseData>(_writeQueue);

            foreach (IPurchaseData data in _purchaseResultsDictionary.Values)
            {
                serializationDataList.Add(data);
            }

            BillingVerificatorSnapshot soredData = new BillingVerificatorSnapshot(serializationDataList);

            if (soredData != null)
            {
                try
                {
                    string serializedStr = soredData.SerializeToString();

                    PlayerPrefs.SetString(MESSAGE_KEY, serializedStr);
                }
                catch (Exception generalException)
                {
                    Debug.LogError("ERROR WITH SAVING:" + generalException.Message);
                }
            }
        }

        /// <summary>
        /// Entries with a positive PaymentID not seen before become registered and go on the
        /// delayed list for verification again. The rest, including a repeated PaymentID, are
        /// resubmitted through WritePurchaseData.
        /// </summary>
        private void DeserializeMessageQueue()
        {
            string deserializedMessageRaw = PlayerPrefs.GetString(MESSAGE_KEY);

            BillingVerificatorSnapshot iapAnswerData = BillingVerificatorSnapshot.From(deserializedMessageRaw);

            foreach (VerificationData data in iapAnswerData.Data)
            {
                if (data.PaymentID > 0 && !_purchaseResultsDictionary.ContainsKey(data.PaymentID))
                {
                    _purchaseResultsDictionary.Add(data.PaymentID, data);

                    if (!_delayedPaymentIdList.Contains(data.PaymentID))
                        _delayedPaymentIdList.Add(data.PaymentID);
                }
                else
                {
                    WritePurchaseData(data);
                }
            }
        }

        /// <summary>
        /// Re-adds a register command for the head purchase on each tick, unless AddCommand finds
        /// an equal one still queued, and then retries sending.
        /// </summary>
        private void OnCMDCheckTimer(Timer timer)
        {
            if (_writeQueue != null && _writeQueue.Count > 0)
            {
                IPurchaseData head = _writeQueue.Peek();
                AddCommand(new PaymentNetData(head.Token, head.ToBytes(_applicationID)));
            }

            RequestVerification();
        }

        /// <summary>
        /// Fires once, CHECK_RECONNECT_TIME after a connect request, if no reply stopped it.
        /// Closing the busy socket clears IsBusy, so RequestVerification can reconnect and resend
        /// the head command.
        /// </summary>
        private void OnReconnectTimer(Timer timer)
        {
            if (_socketWrapper.IsBusy)
            {
                _socketWrapper.CloseSocket();
            }

            RequestVerification();
        }

        private void OnDelayedPaymentsTimer(Timer timer)
        {
            // Queues a verify command for every delayed id on each tick; ids stay on the list
            // until a Success or Error status removes them.
            foreach (long paymentId in _delayedPaymentIdList)
            {
                VerifyProduct(paymentId, IsSubscription(paymentId));
            }
        }

        /// <summary>
        /// Unknown ids count as non-subscriptions and are verified with type byte 0x02.
        /// </summary>
        private bool IsSubscription(long paymentId)
        {
            IPurchaseData data;
            return _purchaseResultsDictionary.TryGetValue(paymentId, out data) && data.Type == PurchaseType.Subscription;
        }

        /// <summary>
        /// Raises the event only for non-null data, so results for unregistered payment ids are
        /// never reported.
        /// </summary>
        public void RaiseOnVerificationResult(VerificationResult result, IPurchaseData data)
        {
            if (data == null) return;

            if (OnVerificationResult != null)
            {
                OnVerificationResult(result, data);
            }
        }
    }
}
