/*
 * Adapts a generic enumerator of string-to-JsonData pairs to the non-generic IDictionaryEnumerator
 * interface. MoveNext and Reset are forwarded unchanged, and every property reads the wrapped
 * enumerator's current pair when it is accessed.
 */
using System.Collections;
using System.Collections.Generic;

namespace LitJson
{
    internal class OrderedDictionaryEnumerator : IEnumerator, IDictionaryEnumerator
    {
        IEnumerator<KeyValuePair<string,JsonData>> list_enumerator;

        public OrderedDictionaryEnumerator(IEnumerator<KeyValuePair<string, JsonData>> enumerator)
        {
            this.list_enumerator = enumerator;
        }

        public object Current {
            // Through the plain IEnumerator interface each element comes out as a boxed
            // DictionaryEntry holding key and value, not as the generic pair.
            get { return this.Entry; }
        }

        public DictionaryEntry Entry {
            get {
                KeyValuePair<string, JsonData> curr = this.list_enumerator.Current;
                return new DictionaryEntry(curr.Key, curr.Value);
            }
        }

        public object Key {
            get { return this.list_enumerator.Current.Key; }
        }

        public object Value {
            get { return this.list_enumerator.Current.Value; }
        }

        public bool MoveNext() {
            return this.list_enumerator.MoveNext();
        }

        public void Reset() {
            this.list_enumerator.Reset();
        }
    }
}
