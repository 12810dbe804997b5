// Stand-in for the Android Native plugin's events and singletons (not the plugin itself): listeners by
// event name, with or without the event, called at once when a service reports.
using System;
using System.Collections.Generic;
using System.Linq;

public class CEvent {
  public object data;
  public EventDispatcher dispatcher;
}

public class EventDispatcher {
  Dictionary<string, List<Delegate>> listeners = new Dictionary<string, List<Delegate>>();

  public void addEventListener(string eventName, Action handler) {
    Add(eventName, handler);
  }

  public void addEventListener(string eventName, Action<CEvent> handler) {
    Add(eventName, handler);
  }

  public void removeEventListener(string eventName, Action handler) {
    Remove(eventName, handler);
  }

  public void removeEventListener(string eventName, Action<CEvent> handler) {
    Remove(eventName, handler);
  }

  void Add(string eventName, Delegate handler) {
    if (!listeners.ContainsKey(eventName))
      listeners[eventName] = new List<Delegate>();
    listeners[eventName].Add(handler);
  }

  void Remove(string eventName, Delegate handler) {
    if (listeners.ContainsKey(eventName))
      listeners[eventName].Remove(handler);
  }

  public void dispatch(string eventName, object data = null) {
    if (!listeners.ContainsKey(eventName))
      return;
    foreach (Delegate handler in listeners[eventName].ToList()) {
      if (handler is Action)
        ((Action)handler)();
      else
        ((Action<CEvent>)handler)(new CEvent { data = data, dispatcher = this });
    }
  }
}

// The plugin's services live for the whole run, across levels.
public class Singletone<T> : EventDispatcher where T : new() {
  static T created;

  public static T instance {
    get {
      if (created == null)
        created = new T();
      return created;
    }
  }

  public static bool IsDestroyed { get { return created == null; } }
}
