using System;
using HPResourceInstance.Abstractions;
using SmartTasksResources.OSX;
using Xunit;

namespace Gotham_Mac.Tests.Resources
{
    public class ResourceModuleTests
    {
        [Fact]
        public void ScreenTextComesThroughItsModuleOrTheDefaultModule()
        {
            new SmartTasksResourceModule();
            new ResourceModule(ResourceModuleId.Default);

            IResourceInstance smartTasks = ResourceModule.GetRegisteredInstance(ResourceModuleId.SmartTasks);
            Assert.False(string.IsNullOrEmpty(smartTasks.GetString("WelcomePopUpText.Text")));

            // No module class has the id DevicePicker's login screen asks for: the default one answers.
            IResourceInstance devicePicker = ResourceModule.GetRegisteredInstance(ResourceModuleId.DevicepickerResourceModuleId);
            Assert.Equal("Cancel", devicePicker.GetString("Cancel.Content"));
            Assert.Same(ResourceModule.GetRegisteredInstance(ResourceModuleId.Default), devicePicker);
        }

        [Fact]
        public void LookupErrors()
        {
            var instance = new IXVEVO.ResourceInstance.HPResourceInstance();
            Assert.Throws<ArgumentException>(() => instance.GetString("Cancel"));
            instance.Initialize(typeof(ResourceModule).Assembly, ".Localization.Resources", this);

            Assert.Throws<ArgumentException>(() => instance.GetString(""));
            Assert.Null(instance.GetString("NoSuchKey"));
            Assert.Equal(instance.GetString("AppVersion.Text"), instance.GetString("AppVersion/Text"));
        }
    }
}
