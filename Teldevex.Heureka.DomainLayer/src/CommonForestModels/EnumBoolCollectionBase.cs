/*
 * Base for collections holding one bool per key of a fixed key set T, which the derived class
 * supplies through createKeys and which all start as false. Values are read and written through
 * the T indexer. Most IList and ICollection members throw NotSupportedException.
 * EnumBoolPropertyDescriptor presents each key as a bool property and sends edits either straight
 * to the indexer or through a CommandManager as an undoable ChangeEnumBoolValueCommand that raises
 * PropertyChanged. Serialization writes and reads only the key-to-bool dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel;

using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.SerializationManagement;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
  /// <summary>
  /// The base for all enumbool collections
  /// </summary>
  /// <typeparam name="T"></typeparam>
  [Serializable]
  public abstract class EnumBoolCollectionBase<T> : IList, INotifyPropertyChanged, ISerializable where T: struct
  {
    #region fields

    /// <summary>
    /// Holds exactly the keys from createKeys unless deserialization or the copy constructor
    /// replaces it.
    /// </summary>
    private Dictionary<T, bool> _dictionary;
    /// <summary>
    /// Set once from createKeys; ToString, Equals and Clear iterate this array rather than the
    /// dictionary.
    /// </summary>
    protected T[] Keys;

    #endregion

    #region Constructors

    protected EnumBoolCollectionBase()
    {
      // createKeys is abstract and runs here, before any derived constructor body, so an
      // implementation must not rely on fields that the derived constructor sets.
      Keys = createKeys();

      _dictionary = new Dictionary<T, bool>();
      foreach (T e in Keys)
      {
        _dictionary.Add(e, false);
      }
    }

    /// <summary>
    /// Each value belongs to the key at the same position. An unknown key is skipped together
    /// with its value.
    /// </summary>
    protected EnumBoolCollectionBase(T[] keys, bool[] values) : this()
    {
      int valIndex = 0;
      foreach (T key in keys)
      {
        // values must be at least as long as keys, because each key uses up the next value even
        // when that key is skipped.
        bool value = values[valIndex++];
        if(_dictionary.ContainsKey(key))
          _dictionary[key] = value;
      }
    }

    

    protected EnumBoolCollectionBase(EnumBoolCollectionBase<T> original) : this()
    {
      // Replaces the fresh dictionary with a copy of the original's entries, so later changes to
      // either collection do not affect the other.
      _dictionary = new Dictionary<T, bool>(original._dictionary);
    }

    

    protected EnumBoolCollectionBase(SerializationInfo info, StreamingContext context)
      : this()
    {
      SerializationReader reader = SerializationReader.GetReader(info);
      // The key-to-bool entries come from the stream, while Keys still comes from createKeys.
      _dictionary = (Dictionary<T, bool>)reader.ReadDictionary<T,bool>();
    }

    #endregion

    #region Overridden methods

    public override string ToString()
    {
      return ToString(Keys);
    }

    public override bool Equals(object obj)
    {
      if (!(obj is EnumBoolCollectionBase<T>))
        return false;

      EnumBoolCollectionBase<T> other = obj as EnumBoolCollectionBase<T>;

      // The collections are equal only when the other holds as many entries as this key set and
      // every key of this collection has the same value in both.
      if (other.Count != Keys.Length)
        return false;

      return Keys.All(key => other._dictionary[key] == _dictionary[key]);

    }

    #endregion

    #region Abstract methods

    public abstract string ToString(IList<T> items);
    
    /// <summary>
    /// Return the keys of the collection
    /// </summary>
    /// <returns></returns>
    protected abstract T[] createKeys();

    #endregion

    /// <summary>
    /// Setting a value through the indexer raises no PropertyChanged; within this class only the
    /// command's Do and Undo send notifications.
    /// </summary>
    public bool this[T e]
    {
      get { return _dictionary[e]; }
      set { _dictionary[e] = value; }
    }

    #region INotifyPropertyChanged Members

    internal void NotifyPropertyChanged(T item)
    {
      // The property name in the event is the key's ToString, the same name the property
      // descriptor is given.
      if (_propertyChanged != null)
        _propertyChanged(this, new PropertyChangedEventArgs(item.ToString()));
    }

    #endregion

    #region IList Members

    public bool IsReadOnly
    {
      get { return false; }
    }

    object IList.this[int index]
    {
      get
      {
        throw new NotSupportedException();
      }
      set
      {
        throw new NotSupportedException();
      }
    }

    public void RemoveAt(int index)
    {
      throw new NotSupportedException();
    }

    public void Insert(int index, object value)
    {
      throw new NotSupportedException();
    }

    public void Remove(object value)
    {
      throw new NotSupportedException();
    }

    public bool Contains(object value)
    {
      throw new NotSupportedException();
    }

    public void Clear()
    {
      // Clear resets every key to false; the key set stays fixed.
      _dictionary = new Dictionary<T, bool>();
      foreach (T e in Keys)
      {
        _dictionary.Add(e, false);
      }
    }

    public int IndexOf(object value)
    {
      throw new NotSupportedException();
    }

    public int Add(object value)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// The fixed size matches the fixed key set: Add, Insert and Remove all throw.
    /// </summary>
    public bool IsFixedSize
    {
      get { return true; }
    }

    #endregion

    #region ICollection Members

    public bool IsSynchronized
    {
      get { return false; }
    }

    public int Count
    {
      get { return _dictionary.Count; }
    }

    public void CopyTo(Array array, int index)
    {
      throw new NotSupportedException();
    }

    public object SyncRoot
    {
      get { return null; }
    }

    #endregion

    #region IEnumerable Members

    public IEnumerator GetEnumerator()
    {
      return new EnumBoolCollectionEnumerator(this);
    }

    #endregion

    #region class EnumBoolCollectionEnumerator

    private class EnumBoolCollectionEnumerator : IEnumerator
    {
      private int _currIndex;
      private readonly EnumBoolCollectionBase<T> _col;

      public EnumBoolCollectionEnumerator(EnumBoolCollectionBase<T> col)
      {
        _currIndex = -1;
        _col = col;
      }

      public object Current
      {
        get
        {
          if (_currIndex == -1 || _currIndex == _col.Count)
          {
            throw new InvalidOperationException();
          }
          return null;
        }
      }

      public bool MoveNext()
      {
        // Calling MoveNext again after it has returned false throws instead of returning false a
        // second time.
        if (_currIndex == _col.Count) throw new InvalidOperationException();
        _currIndex++;
        if (_currIndex == _col.Count)
        {
          return false;
        }
        return true;
      }

      public void Reset()
      {
        _currIndex = -1;
      }
    }
    #endregion

    #region class EnumBoolPropertyDescriptor

    protected class EnumBoolPropertyDescriptor : PropertyDescriptor
    {
      private readonly T _item;
      private readonly bool? _defaultValue;
      private readonly CommandManager _commandManager;

      /// <summary>
      /// Each descriptor presents one key as a writable bool property named after the key's
      /// ToString; a null defaultValue disables reset.
      /// </summary>
      public EnumBoolPropertyDescriptor(T item, bool? defaultValue, CommandManager commandManager) :base(item.ToString(), new Attribute[]{})
      {
        _item = item;
        _defaultValue = defaultValue;
        _commandManager = commandManager;
      }
      
      public override bool CanResetValue(object component)
      {
        return _defaultValue.HasValue;
      }

      public override Type ComponentType
      {
        get { return typeof(EnumBoolCollectionBase<T>); }
      }

      public override object GetValue(object component)
      {
        var c = component as EnumBoolCollectionBase<T>;
        return c == null ? null : (object)c[_item];
      }

      public override bool IsReadOnly
      {
        get { return false; }
      }

      public override Type PropertyType
      {
        get { return typeof(bool); }
      }

      public override void ResetValue(object component)
      {
        if (!_defaultValue.HasValue) return;
        SetValue(component, _defaultValue.Value);
      }

      public override bool ShouldSerializeValue(object component)
      {
        object val = GetValue(component);
        if (val == null) return false;
        // _defaultValue is boxed for Equals, so with no default the comparison is against null and
        // the value is always serialized.
        return !val.Equals(_defaultValue);
      }

      public override void SetValue(object component, object value)
      {
        // Values that are not bool, and components of another type, are ignored without an error.
        if (!(value is bool) || !(component is EnumBoolCollectionBase<T>)) return;
        // Without a CommandManager the value is set directly and no PropertyChanged is raised;
        // with one, the change goes through an undoable command that notifies.
        if (_commandManager == null)
          ((EnumBoolCollectionBase<T>)component)[_item] = (bool)value;
        else
          _commandManager.ExecuteCommand(new ChangeEnumBoolValueCommand((EnumBoolCollectionBase<T>)component, _item, (bool)value));
      }
    }

    #endregion

    #region class ChangeEnumBoolValueCommand
    private class ChangeEnumBoolValueCommand : ICommand
    {
      private readonly bool _newValue;
      private readonly bool _oldValue;
      private readonly T _item;
      private readonly EnumBoolCollectionBase<T> _collection;

      public ChangeEnumBoolValueCommand(EnumBoolCollectionBase<T> collection, T item, bool newValue)
      {
        _collection = collection;
        _item = item;
        _newValue = newValue;
        // The old value is captured when the command is created, so Undo restores that value even
        // if the key changed between creation and Do.
        _oldValue = _collection[_item];
      }

      public void Do()
      {
        _collection[_item] = _newValue;
        _collection.NotifyPropertyChanged(_item);
      }

      public void Undo()
      {
        _collection[_item] = _oldValue;
        _collection.NotifyPropertyChanged(_item);
      }

      public string GetDescription()
      {
        return "Change value of " + _item.ToString();
      }

      public bool SupportsUndo()
      {
        return true;
      }
    }
    #endregion

    #region ISerializable Members

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      SerializationWriter writer = SerializationWriter.GetWriter();
      // Only the dictionary is written, and the serialization constructor reads it back with
      // ReadDictionary, so the two must stay in step.
      writer.Write(_dictionary);
      writer.AddToInfo(info);
    }

    #endregion

    #region INotifyPropertyChanged Members

    /// <summary>
    /// Handlers are stored on a private event, so only this class can raise it, through
    /// NotifyPropertyChanged.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged
    {
      add { _propertyChanged += value; }
      remove { _propertyChanged -= value; }
    }

    private event PropertyChangedEventHandler _propertyChanged;
    #endregion
  }
}
