// Every test starts the Commander's node and the UI on the product's fixed ports: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
