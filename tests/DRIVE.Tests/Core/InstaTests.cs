/*
 * Checks Insta's filling of InstaBind fields: a newly created object gets the installed instance,
 * and a later Install replaces it in auto-updating fields but not in a field bound with autoUpdate
 * false. Also checks that an install listener that throws, once removed, leaves later installs
 * working.
 */
using System;
using DRIVE.Metagame.Core;
using Xunit;

namespace DRIVE.Tests.Core
{
    public class InstaTests : EngineTest
    {
        private class Service { }

        private class Client
        {
            [InstaBind] public Service service;
            [InstaBind(autoUpdate: false)] public Service pinned;
        }

        [Fact]
        public void InitFillsBoundFieldsAndLaterInstallsUpdateThem()
        {
            var first = Insta.Install(new Service());
            var client = Insta.New<Client>();
            Assert.Same(first, client.service);

            var second = Insta.Install(new Service());

            Assert.Same(second, client.service);
            Assert.Same(first, client.pinned);
        }

        [Fact]
        public void AListenerThatThrowsLeavesLaterInstallsWorking()
        {
            Action<Service> failing = _ => throw new InvalidOperationException();
            Insta.AddListener(failing);
            Assert.ThrowsAny<Exception>(() => Insta.Install(new Service()));

            // Removing the failing listener is what lets the next Install complete and become what
            // Get returns.
            Insta.RemoveListener(failing);
            var second = Insta.Install(new Service());

            Assert.Same(second, Insta.Get<Service>());
        }
    }
}
