/*
 * With no dongle attached, every EncryptDog check returns false and GetExpiryDate gives "-1". The
 * GlobalParams checks refuse too, and the refusal must appear in today's file in the EncryptDogLog
 * folder under Common.Log.LogRoot.
 */
using System;
using System.IO;
using AutoScale;
using AutoScale.CommonClass;
using Xunit;

namespace AutoScale.Tests
{
    public class DongleTests
    {
        [Fact]
        public void WithoutADongleTheCheckRefusesAndLogsTheRefusal()
        {
            var dog = new EncryptDog();
            Assert.False(dog.DogLogin());
            Assert.False(dog.CheckFactoryTest());
            Assert.False(dog.CheckExpiryDate());
            Assert.Equal("-1", dog.GetExpiryDate());

            Assert.False(GlobalParams.RunButtonDog());
            Assert.False(GlobalParams.TipFactoryTestDog());
            string log = Path.Combine(Common.Log.LogRoot, "EncryptDogLog", DateTime.Now.ToString("yyyy-MM-dd") + ".txt");
            Assert.Contains("加密狗登录验证失败", File.ReadAllText(log));
        }
    }
}
