/*
 * A base control with three virtual hooks that do nothing: value change, a generic action that
 * returns null, and language change. Derived controls override them.
 */
using AutoScale.Model;
using System;
using System.Windows.Controls;

namespace AutoScale
{
    public class ControllerCompose : Control
    {
        public virtual void Event_ValueChanged(string sender) { }

        public virtual object Action(params object[] args)
        {
            return null;
        }
        public virtual void IChangeLanguage()
        {
        }

    }
}
