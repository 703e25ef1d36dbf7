// Stand-in for the Firestore SDK's queries over one collection of the local store: field filters, ordering (by the ordered
// fields, then by document id; documents without an ordered field are left out) and a limit.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Firebase.Firestore
{
    public class Query
    {
        private readonly List<(string field, Func<object, bool> test, bool inequality)> _filters;
        private readonly List<(string field, bool descending)> _orders;
        private readonly int _limit;

        internal Query(FirebaseFirestore firestore, string collectionPath)
            : this(firestore, collectionPath, new List<(string, Func<object, bool>, bool)>(), new List<(string, bool)>(), -1)
        {
        }

        private Query(FirebaseFirestore firestore, string collectionPath, List<(string, Func<object, bool>, bool)> filters, List<(string, bool)> orders, int limit)
        {
            Firestore = firestore;
            CollectionPath = collectionPath;
            _filters = filters;
            _orders = orders;
            _limit = limit;
        }

        internal FirebaseFirestore Firestore { get; }

        internal string CollectionPath { get; }

        public Query WhereEqualTo(string field, object value)
        {
            object stored = Values.ToStored(value, false);
            return Filter(field, v => Values.Compare(v, stored) == 0, false);
        }

        public Query WhereGreaterThan(string field, object value)
        {
            object stored = Values.ToStored(value, false);
            return Filter(field, v => Values.SameTypeClass(v, stored) && Values.Compare(v, stored) > 0, true);
        }

        public Query OrderBy(string field)
        {
            return Order(field, false);
        }

        public Query OrderByDescending(string field)
        {
            return Order(field, true);
        }

        public Query Limit(int limit)
        {
            return new Query(Firestore, CollectionPath, _filters, _orders, limit);
        }

        public Task<QuerySnapshot> GetSnapshotAsync(Source source = Source.Default)
        {
            return Task.FromResult(Run());
        }

        private Query Filter(string field, Func<object, bool> test, bool inequality)
        {
            return new Query(Firestore, CollectionPath, _filters.Concat(new[] { (field, test, inequality) }).ToList(), _orders, _limit);
        }

        private Query Order(string field, bool descending)
        {
            return new Query(Firestore, CollectionPath, _filters, _orders.Concat(new[] { (field, descending) }).ToList(), _limit);
        }

        private QuerySnapshot Run()
        {
            // A field with an inequality filter and no explicit order is ordered ascending first, as the server does.
            List<(string field, bool descending)> orders = _filters
                .Where(f => f.inequality && _orders.All(o => o.field != f.field))
                .Select(f => (f.field, false))
                .Distinct()
                .Concat(_orders)
                .ToList();

            IEnumerable<(string path, Dictionary<string, object> data)> documents = Firestore.Store.ReadCollection(CollectionPath)
                .Where(doc => _filters.All(f => Values.TryGetPath(doc.data, f.field, out object v) && f.test(v)))
                .Where(doc => orders.All(o => Values.TryGetPath(doc.data, o.field, out _)));

            var sorted = documents.ToList();
            sorted.Sort((a, b) =>
            {
                foreach ((string field, bool descending) in orders)
                {
                    Values.TryGetPath(a.data, field, out object va);
                    Values.TryGetPath(b.data, field, out object vb);
                    int c = Values.Compare(va, vb);
                    if (c != 0)
                    {
                        return descending ? -c : c;
                    }
                }
                bool lastDescending = orders.Count > 0 && orders[orders.Count - 1].descending;
                int byPath = string.CompareOrdinal(a.path, b.path);
                return lastDescending ? -byPath : byPath;
            });

            if (_limit >= 0)
            {
                sorted = sorted.Take(_limit).ToList();
            }
            return new QuerySnapshot(sorted.Select(doc => new DocumentSnapshot(Firestore.Document(doc.path), doc.data)).ToList());
        }
    }
}
