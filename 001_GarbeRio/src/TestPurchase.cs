/*
 * Gives a Unity test harness for store and account requests: on start it logs in once through
 * MessageCreator with a fixed test account, and on-screen buttons send referrer, elite-conversion
 * and receipt requests, logging each reply. Card purchases chain, with each success asking for
 * another buy while influence stays above 50. It also has a referral-code generator that maps 35
 * random bits to seven symbols, and timing tests that compare fresh allocation with a static
 * object pool.
 */
using UnityEngine;
using System.Diagnostics;
using System;
using GarbeRio.GameEngine;
using GarbeRio.Extraordinaries.Server;

public class TestPurchase : MonoBehaviour {

    /// <summary>
    /// Static, so one no-op login callback is built and then reused by every instance.
    /// </summary>
    static DelegateResult del;
    /// <summary>
    /// Holds eighteen plain fields and is used only to compare cloning against pooled copying.
    /// </summary>
    private class TestClass
    {
        private static System.Collections.Generic.List<TestClass> _used = new System.Collections.Generic.List<TestClass>(40);
        private static System.Collections.Generic.List<TestClass> _free = new System.Collections.Generic.List<TestClass>(40);
        public TestClass()
        {
            a = 1;
            b = true;
            c = "abc";
            d = 1;
            e = true;
            f = "abc";
            g = 1;
            h = true;
            i = "abc";
            j = 1;
            k = true;
            l = "abc";
            m = 1;
            n = true;
            o = "abc";
            p = 1;
            q = true;
            r = "abc";
        }

        public void CopyFrom(TestClass c)
        {
            this.a = c.a;
            this.b = c.b;
            this.c = c.c;
            this.d = c.d;
            this.e = c.e;
            this.f = c.f;
            this.g = c.g;
            this.h = c.h;
            this.i = c.i;
            this.j = c.j;
            this.k = c.k;
            this.l = c.l;
            this.m = c.m;
            this.n = c.n;
            this.o = c.o;
            this.p = c.p;
            this.q = c.q;
            this.r = c.r;
        }

        public TestClass Clone()
        {
            TestClass t = new TestClass();
            t.CopyFrom(this);
            return t;
        }

        /// <summary>
        /// Takes a free object from the front of the list when one is there and builds a new one
        /// otherwise, then overwrites every field from c, so a reused object keeps none of its old
        /// values.
        /// </summary>
        public static TestClass GetPoolCopy(TestClass c)
        {
            TestClass t;
            if (_free.Count > 0)
            {
                t = _free[0];
                _free.RemoveAt(0);
            }
            else
            {
                t = new TestClass();
            }

            t.CopyFrom(c);
            _used.Add(t);
            return t;
        }

        /// <summary>
        /// Objects given back are handed out again by later GetPoolCopy calls.
        /// </summary>
        public static void ReturnToPool(TestClass c)
        {
            _free.Add(c);
        }

        public int a;
        public bool b;
        public string c;
        public int d;
        public bool e;
        public string f;
        public int g;
        public bool h;
        public string i;
        public int j;
        public bool k;
        public string l;
        public int m;
        public bool n;
        public string o;
        public int p;
        public bool q;
        public string r;
    }

    private static char[] REFERRAL_CODE_SYMBOLS = { '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'J', 'K', 'L', 'M', 'N', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z' };

    void Start()
    {
        if (del == null)
        {
            del = new DelegateResult((string X) => { return; });
        }

        MessageCreator._LogIn(del, "storetest@store.example", "PASSWORD_PLACEHOLDER");
    }

    public void CardShopPurchaseCard()
    {
        UnityEngine.Debug.Log("Buy card");
        
        MessageCreator._PurchaseCard(PurchaseCardFinished, 61);
    }

    public static void TestCodePerformance()
    {
        System.Random gen = new System.Random();
        Stopwatch sw = Stopwatch.StartNew();
        for (int i = 0; i < 1000000; ++i)
        {
            GenerateReferralCode(gen);
        }
        sw.Stop();
    }

    /// <summary>
    /// Gives seven characters, each picked by one 5-bit group of the random value.
    /// </summary>
    public static string GenerateReferralCode(System.Random randomGen)
    {
        ulong mask;

        //1. Create a random ulong using 35 bits!
        ulong rand = GenerateLongRandom(randomGen);
        // Keeps only the low 35 bits, since seven symbols × 5 bits = 35.
        rand = rand % (1ul << 35);

        //2. Map suitable representations of the code to the string
        mask = 31;
        char[] code = new char[7];
        // The mask moves up 5 bits per step: at i = 1 it is 31 << 5 = 992, which picks bits 5–9,
        // and shifting right by 5 brings them to 0–31. That range fits the 32-entry symbol table.
        for (int i = 0; i < 7; ++i)
        {
            ulong temp = rand & (mask);
            temp >>= i * 5;
            code[i] = REFERRAL_CODE_SYMBOLS[temp];
            mask <<= 5;
        }
        return new string(code);
    }

    /// <summary>
    /// Fills all eight bytes at random and reads them as one 64-bit value; byte order makes no
    /// difference because every byte is random.
    /// </summary>
    public static ulong GenerateLongRandom(System.Random random)
    {
        byte[] buffer = new byte[sizeof(ulong)];
        random.NextBytes(buffer);
        ulong randResult = BitConverter.ToUInt64(buffer, 0);
        return randResult;
    }

    void PurchaseCardFinished(string error, int newInfluence)
    {
        if (error != null)
        {
           UnityEngine.Debug.LogError(error);
        }
        else
        {
            UnityEngine.Debug.Log("Card bought");
            UnityEngine.Debug.Log(newInfluence + " influence left.");
            
            // Each success asks for another purchase, so the chain stops at the first error or
            // once 50 or less influence is left.
            if(newInfluence > 50)
            {
                CardShopPurchaseCard();
            }
        }
    }

    void OnGUI()
    {
       

        if (GUI.Button(new Rect(300, 530, 200, 50), "Set Referrer"))
        {
            MessageCreator._SetReferrer(Result, "JOTAINA");
        }

        if (GUI.Button(new Rect(300, 480, 200, 50), "Convert to elite"))
        {
            MessageCreator._ConvertToElite(Result, 46);
        }
        
        if (GUI.Button(new Rect(300, 430, 200, 50), "Send receipt"))
        {
            MessageCreator._PurchasedInfluenceProduct(callback, "this is a fake receipt", null);
        }

        if (GUI.Button(new Rect(300, 380, 200, 50), "Test resources.load"))
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            for (int i = 0; i < 100; i++)
            {
                CardToPrefab.GetUIButtonInstance(CardManager.GetReferenceCard(3));
                CardToPrefab.GetUIButtonInstance(CardManager.GetReferenceCard(31));
                // Unloads unused assets once, halfway through, so the timed run includes one
                // unload.
                if( i == 50)
                {
                    Resources.UnloadUnusedAssets();
                }
            }
            sw.Stop();

            UnityEngine.Debug.Log(sw.Elapsed.ToString());
        }


        // Both tests run the same 10,000 rounds of 100 objects, so the two logged times can be
        // compared directly.
        if (GUI.Button(new Rect(300, 330, 200, 50), "Test allocate vs reuse"))
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            AllocateSameObject();
            sw.Stop();
            UnityEngine.Debug.Log("Allocation: " + sw.ElapsedMilliseconds + "ms");
            sw.Reset();
            sw.Start();
            ReusePoolOfObjects();
            sw.Stop();
            UnityEngine.Debug.Log("Reuse: " + sw.ElapsedMilliseconds + "ms");
        }
    }

    /// <summary>
    /// Each Clone runs the constructor and then copies all the fields, so every round makes 100 new
    /// objects.
    /// </summary>
    void AllocateSameObject()
    {
        TestClass dummy = new TestClass();
        for (int j = 0; j < 10000; ++j)
        {
            System.Collections.Generic.List<TestClass> list = new System.Collections.Generic.List<TestClass>(100);

            for (int i = 0; i < 100; ++i)
            {
                list.Add(dummy.Clone());
            }

            for (int i = 0; i < 100; ++i)
            {
                list.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// Only the first round builds new objects; after it returns all 100 to the pool, every later
    /// round reuses them.
    /// </summary>
    void ReusePoolOfObjects()
    {
        TestClass dummy = new TestClass();
        for (int j = 0; j < 10000; ++j)
        {
            System.Collections.Generic.List<TestClass> list = new System.Collections.Generic.List<TestClass>(100);

            for (int i = 0; i < 100; ++i)
            {
                list.Add(TestClass.GetPoolCopy(dummy));
            }

            for (int i = 0; i < 100; ++i)
            {
                TestClass.ReturnToPool(list[0]);
                list.RemoveAt(0);
            }
        }
    }
    

    /// <summary>
    /// Logs the store error code first and then each transaction id in list order.
    /// </summary>
    void callback(string error, StoreError errorCode, System.Collections.Generic.List<string> transactionIds)
    {
        UnityEngine.Debug.Log(errorCode.ToString());
        transactionIds.ForEach((X) => { UnityEngine.Debug.Log(X); });
    }
   
    /// <summary>
    /// The two overloads let the Result method group fit a reply callback with or without an int
    /// value.
    /// </summary>
    void Result(string error, int whatever)
    {
        if (error != null)
        {
            UnityEngine.Debug.LogError(error);
        }
        else
        {
            UnityEngine.Debug.Log("Success");
        }
    }

    void Result(string error)
    {
        if (error != null)
        {
            UnityEngine.Debug.LogError(error);
        }
        else
        {
            UnityEngine.Debug.Log("Success");
        }
    }
}
