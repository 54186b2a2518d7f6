// STAND-IN for the maker's periodic dongle checker. It runs its checks on the dongle API stand-in,
// which finds no dongle, so every check ends in DogLoginFailEvent.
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

        /// <summary>
        /// Logs in to feature 1; then either the factory test (data file 2 = "Y") passes, or the
        /// expiry date of feature 2 is checked against the dongle clock. With a check at start-up
        /// (<paramref name="startUp"/>) an expired dongle raises ExpDataPastEvent, otherwise
        /// ExpDateCheckFailEvent.
        /// </summary>
        public void AutoScaleEncryptDogCheck(bool startUp)
        {
            EncryptDogAPI dog = new EncryptDogAPI();
            dog.EncryptDog = dog.Login(1);
            if (dog.EncryptDogStatus != EncryptDogStatus.NO_ERROR || dog.EncryptDog == null || !dog.EncryptDog.IsLoggedIn())
            {
                DogLoginFailEvent?.Invoke(dog.EncryptDogStatus);
                return;
            }
            bool factoryTest = dog.ReadDataFile(dog.EncryptDog, 2) == "Y";
            dog.Logout(dog.EncryptDog);
            if (factoryTest)
            {
                FactoryTestEvent?.Invoke(true);
                return;
            }
            string expiry = GetExpiryDate();
            DateTime expDate;
            if (!DateTime.TryParse(expiry, out expDate))
            {
                ExpDateCheckFailEvent?.Invoke(expiry);
                return;
            }
            dog.EncryptDog = dog.Login(2);
            string now = dog.EncryptDog != null ? dog.GetDogTime(dog.EncryptDog) : string.Empty;
            if (dog.EncryptDog != null) dog.Logout(dog.EncryptDog);
            DateTime dogTime;
            if (!DateTime.TryParse(now, out dogTime))
            {
                ExpDateCheckFailEvent?.Invoke(dog.EncryptDogStatus);
            }
            else if (expDate.Date <= dogTime.Date)
            {
                if (startUp) ExpDataPastEvent?.Invoke(expDate); else ExpDateCheckFailEvent?.Invoke(expDate);
            }
            else
            {
                DogCheckPassEvent?.Invoke(expDate);
            }
        }

        /// <summary>The expiry date of feature 2, or "-1" when the dongle cannot be logged in.</summary>
        public string GetExpiryDate()
        {
            EncryptDogAPI dog = new EncryptDogAPI();
            dog.EncryptDog = dog.Login(2);
            if (dog.EncryptDog == null || !dog.EncryptDog.IsLoggedIn()) return "-1";
            string date = dog.GetDogFeatureDate(dog.EncryptDog);
            dog.Logout(dog.EncryptDog);
            return date;
        }

        /// <summary>True when feature 1's data file 2 holds "Y".</summary>
        public bool CheckFactoryTest()
        {
            EncryptDogAPI dog = new EncryptDogAPI();
            dog.EncryptDog = dog.Login(1);
            if (dog.EncryptDog == null || !dog.EncryptDog.IsLoggedIn()) return false;
            bool result = dog.ReadDataFile(dog.EncryptDog, 2) == "Y";
            dog.Logout(dog.EncryptDog);
            return result;
        }
    }
}
