// Every test class starts the Commander's node and the UI's node on the product's fixed ports: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
