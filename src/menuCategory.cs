/*
 * Holds a titled menu category for the pinball game: it keeps the game reference, an optional
 * delegate handler and a list of menu items.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;




  public class menuCategory
    {
        public pinballController game;

        public string title;

        public List<menuItem> items;

        public System.Delegate handler;

        public object settingclass;

        public Type _type;
        

        public menuCategory(pinballController game, string title, System.Delegate handler = null)
        {
            this.game = game;
            this.title = title;
            items = new List<menuItem> { };
            this.handler = handler;
        }

        /// <summary>
        /// Each call wraps the given setting_options in a new menuItem and appends it, so items
        /// keeps the order in which the settings were added.
        /// </summary>
        public void addItem(setting_options so)
        {
            menuItem new_item = new menuItem(so);
            items.Add(new_item);
        }

    }
