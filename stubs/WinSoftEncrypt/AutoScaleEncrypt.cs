// STAND-IN for the maker's periodic dongle checker. It logs in through the dongle API stand-in,
// which finds no dongle, so every check ends in DogLoginFailEvent and nothing passes.
using System;
using System.Threading;
using WinSoftEncrypt;

namespace AutoScaleEncryptDogMtd
{
    public class AutoScaleEncrypt
    {
        public delegate void AutoScaleEncryptEvents(object obj);

        public event AutoScaleEncryptEvents DogLoginFailEvent;
        public event AutoScaleEncryptEvents FactoryTestEvent;
        public event AutoScaleEncryptEvents ExpDateCheckFailEvent;
        public event AutoScaleEncryptEvents ExpDataPastEvent;
        public event AutoScaleEncryptEvents DogCheckPassEvent;
        public event AutoScaleEncryptEvents DoTimerDogCheckEvent;

        private readonly Timer timer;

        /// <summary>Raises DoTimerDogCheckEvent every <paramref name="minutes"/> minutes.</summary>
        public AutoScaleEncrypt(int minutes)
        {
            TimeSpan period = TimeSpan.FromMinutes(Math.Max(1, minutes));
            timer = new Timer(o => DoTimerDogCheckEvent?.Invoke(DateTime.Now), null, period, period);
        }

        /// <summary>Logs in to the dongle: the dongle API stand-in finds none, so DogLoginFailEvent follows with its status.</summary>
        public void AutoScaleEncryptDogCheck(bool startUp)
        {
            EncryptDogAPI dog = new EncryptDogAPI();
            dog.EncryptDog = dog.Login(1);
            DogLoginFailEvent?.Invoke(dog.EncryptDogStatus);
        }

        /// <summary>The expiry date of the licence: "-1", as when the dongle cannot be logged in.</summary>
        public string GetExpiryDate()
        {
            return "-1";
        }

        /// <summary>Whether the dongle is in factory-test mode: without a dongle, never.</summary>
        public bool CheckFactoryTest()
        {
            return false;
        }
    }
}
