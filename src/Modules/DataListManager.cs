using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixriren.Api.Common.Models;

namespace Acquisition.Modules
{
    public class DataListManagerEventArgs<T> : EventArgs
    {
        public DataListManagerEventArgs(DataPage<T> data)
        {
            Data = data;
        }

        /// <summary>The page just loaded.</summary>
        public DataPage<T> Data { get; }
    }

    /// <summary>
    /// A list loaded from the API page by page, under the filters of DataFilter; the lists are shared
    /// by the screens that show them.
    /// </summary>
    public abstract class DataListManager<T>
    {
        public List<T> Data { get; } = new List<T>();

        public DataFilter DataFilter { get; } = new DataFilter();

        public bool IsLoading { get; private set; }

        public event EventHandler<DataListManagerEventArgs<T>> OnLoaded;
        public event EventHandler<DataListManagerEventArgs<T>> OnLoadingError;

        protected abstract Task<ApiResult<DataPage<T>>> LoadPage(DataFilter filter);

        /// <summary>A reload starts again at the first page; otherwise the next page is added.</summary>
        public async Task LoadAsync(bool reload)
        {
            IsLoading = true;
            DataFilter.Page = reload ? 1 : DataFilter.Page + 1;
            var result = await LoadPage(DataFilter);
            IsLoading = false;

            if (result.HaveError)
            {
                OnLoadingError?.Invoke(this, new DataListManagerEventArgs<T>(result.Data));
                return;
            }

            if (reload)
                Data.Clear();
            Data.AddRange(result.Data.Data);
            OnLoaded?.Invoke(this, new DataListManagerEventArgs<T>(result.Data));
        }

        /// <summary>Sets the filter on that property; an empty value drops it.</summary>
        public void SetFilter(string property, string value)
        {
            DataFilter.Filters.RemoveAll(f => f.property == property);
            if (!string.IsNullOrWhiteSpace(value))
                DataFilter.Filters.Add(new FilterProperty { property = property, value = value });
        }

        /// <summary>Deletes through the API: an item that the API removed leaves the list.</summary>
        protected async Task<ApiResult<bool>> Remove(T item, Task<ApiResult<bool>> deletion)
        {
            var result = await deletion;
            if (result.Data)
                Data.Remove(item);
            return result;
        }

        /// <summary>Loads the first page again under the current filters.</summary>
        public async void Search() => await LoadAsync(true);
    }
}
